// The engine stand-in: the inspector attributes the scripts carry. The stand-in's Instantiate reads
// SerializeField; the others only mark.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
