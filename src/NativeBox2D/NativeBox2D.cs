using UnityEngine;
using System.Runtime.InteropServices;

namespace NativeBox2D {
	public enum ManifoldType {
		e_circles,
		e_faceA,
		e_faceB
	}

	/// <summary>
	/// Pack=4 sequential layout must match the native struct field for field; reordering or adding
	/// fields breaks marshalling.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct ManifoldData {
		public Vector2 localNormal;
		public Vector2 localPoint;
		public ManifoldType type;
		/// <summary>
		/// Number of valid ManifoldPoints entries.
		/// </summary>
		public int pointCount;
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct ManifoldPointData {
		public Vector2      localPoint;   //< usage depends on manifold type
		public float normalImpulse;       //< the non-penetration impulse
		public float tangentImpulse;      //< the friction impulse
	}
	
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct WorldManifoldData {
		public Vector2 normal;
		public Vector2 pointA;
		public Vector2 pointB;
	}
	
	/// <summary>
	/// Flags combine with bitwise OR. Water is zero, so it means no other flag is set.
	/// </summary>
	public enum ParticleFlag
	{
		waterParticle					 = 0, // Water particle behavior. NOTE: Insufficient on its own for perfect water
				   						  // behavior. See the b2ParticleGroupFlag section.
		zombieParticle					 = 2, // Removed after next simulation step
		wallParticle					 = (1 << 2), // Zero velocity
		springParticle					 = (1 << 3), // With restitution from stretching
		elasticParticle					 = (1 << 4), // With restitution from deformation
		viscousParticle					 = (1 << 5), // With viscosity
		powderParticle					 = (1 << 6), // Without isotropic pressure
		tensileParticle					 = (1 << 7), // With surface tension
		colorMixingParticle				 = (1 << 8), // Mix color between contacting particles
		destructionListenerParticle 		= (1 << 9), // Call b2DestructionListener on destruction
		barrierParticle					 = (1 << 10), // Prevents other particles from leaking
		staticPressureParticle			 = (1 << 11), // Less compressibility due to less affected by other particles
		reactiveParticle					= (1 << 12), // Makes pairs or triads with other particles
		repulsiveParticle				  = (1 << 13), // With high repulsive force
		fixtureContactListenerParticle	   = (1 << 14), // Call b2ContactListener when this particle is about to interact with
				   										 // a rigid body or stops interacting with a rigid body.
		particleContactListenerParticle	  = (1 << 15), // Call b2ContactListener when this particle is about to interact with
				   										// another particle or stops interacting with another particle
		fixtureContactFilterParticle		 = (1 << 16), // Only call b2ContactFilter::ShouldCollide when this particle is about
				   										//to interact with a rigid body
		particleContactFilterParticle	   = (1 << 17), // Only call b2ContactFilter::ShouldCollide when this particle is about
				   											//to interact with another particle
	}
	
	public enum ParticleGroupFlag {
		solidParticleGroup			= 1, // Prevents overlapping or leaking
		rigidParticleGroup			= 2, // Keeps its shape
		particleGroupCanBeEmpty		= 4, // Won't be destroyed if it gets empty
		particleGroupWillBeDestroyed   = 8, // Will be destroyed on next simulation step
		particleGroupNeedsUpdateDepth  = 16, // Updates depth data on next simulation step
		/// <summary>
		/// The two flags the engine sets on a group itself.
		/// </summary>
		particleGroupInternalMask	  = particleGroupWillBeDestroyed | particleGroupNeedsUpdateDepth,
	}
	
	/// <summary>
	/// Field order and Pack=4 must match the native slicer output; counts tell how much to read for
	/// halves A and B.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct MeshSlicerOutput {
		public int verticesACount;
		public int verticesBCount;
		public int indicesACount;
		public int indicesBCount;
		public float hullCenterX;
		public float hullCenterY;
		public float hullCenterZ;
	}
	
	public enum EmitShapeType {
	    SHAPE_TYPE_NONE,
	    SHAPE_TYPE_BOX,
	    SHAPE_TYPE_CIRCLE,
	    SHAPE_TYPE_CHAIN,
	    SHAPE_TYPE_TRIANGLES,
	    SHAPE_TYPE_POLYGON,
	};
	
	/// <summary>
	/// STATIC_BODY is pinned to zero; the others follow at 1 and 2, matching the native order.
	/// </summary>
	public enum BodyType {
	    STATIC_BODY = 0,
	    KINEMATIC_BODY,
	    DYNAMIC_BODY
	};
}
