/*
 * Unity component offering a public FireAttack method that takes an integer type.
 */
using UnityEngine;

public class DragoFire : MonoBehaviour
{
    private void Start()
    {
    }

    public void FireAttack(int type)
    {
    }
}
