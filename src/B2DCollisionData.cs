/*
 * Bundles two native body pointers with the manifold data of one collision.
 */
using System;
using UnityEngine;
using NativeBox2D;

public struct B2DCollisionData {
	public IntPtr thisBody;
	public IntPtr otherBody;
	public ManifoldData Manifold;
	public ManifoldPointData[] ManifoldPoints;
	public WorldManifoldData WorldManifold;
	
}
