/*
 * Defines the callbacks for collision begin, post-solve impulse and end, each keyed by two
 * indices, plus the kinds of native joints.
 */
using System;
using UnityEngine;

public interface B2DCollisionListener {
	void OnCollisionBegin(int thisIndex, int otherIndex, IntPtr thisBody, IntPtr otherBody);
	void OnPostSolveCollision(int thisIndex, int otherIndex, IntPtr impulse);
	void OnCollisionEnd(int thisIndex, int otherIndex);
}

namespace NativeBox2D {
	public enum JointType {
	    UNKNOWNJOINT,
	    REVOLUTEJOINT,
	    PRISMATICJOINT,
	    DISTANCEJOINT,
	    PULLEYJOINT,
	    MOUSEJOINT,
	    GEARJOINT,
	    WHEELJOINT,
	    WELDJOINT,
	    FRICTIONJOINT,
	    ROPEJOINT,
	}
}
