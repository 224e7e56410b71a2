/*
 * Moves the box from where it is to its target local position in one tweened run.
 */
using UnityEngine;

public partial class Box
{
	/// <summary>
	/// 下落最后一段：落到目标格子上
	/// </summary>
	private void MoveDownPass3(Vector3 toPos, InterpType interpType, float time)
	{
		gameObject.Move(null, toPos, 0.0f, time, true, interpType, false, RepeatType.Once, -1, null);
	}
}
