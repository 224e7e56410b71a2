/*
 * Waypoint in the dragon's flight graph; choosing a next node goes through a static index shared
 * by all nodes.
 */
using UnityEngine;

public class DragonNode : MonoBehaviour {

	public DragonNode[] nextNode;

    public string[] aniName;

    private static int random;
    
    public string GetOneNextAnimName()
    {
        int length = nextNode.Length;
        if (nextNode == null || length == 0)
        {
            return null;
        }

        // With 3 next nodes the range is 0 to 299, and dividing by 100 gives an index from 0 to 2.
        // The returned name is a constant.
        random = Random.Range(0, length * 100) / 100;
        return "Fly Foward";
    }
    /// <summary>
    /// Reads the index from the last GetOneNextAnimName call on any node.
    /// </summary>
    public DragonNode GetOneNextNode()
    {
        return nextNode[random];
    }
}
