/*
 * Three body states for a Spine example: Idle 0, Running 1, Jumping 2.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity.Examples
{
	public enum SpineBeginnerBodyState
	{
		Idle,
		Running,
		Jumping
	}
}
