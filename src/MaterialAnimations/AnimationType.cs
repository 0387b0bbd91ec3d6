/*
 * Lists three animation modes, Loop, Ping and Once; their behavior is defined elsewhere.
 */
using UnityEngine;

namespace MaterialAnimations
{
	public enum AnimationType 
	{
		Loop,
		Ping,
		Once
	}
}
