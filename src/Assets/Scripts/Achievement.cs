using UnityEngine;


/// <summary>
/// 成就条目
/// </summary>
public class Achievement : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
