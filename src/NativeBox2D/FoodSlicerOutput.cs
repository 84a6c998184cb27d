using UnityEngine;

namespace NativeBox2D {
	/// <summary>
	/// What a slice did to a piece. A miss leaves only oldFoodInstance; a trash piece is returned
	/// whole as old and new with Detach set; a cut fills the new half and the root of each side, A
	/// being the positive side of localSlicePlane (in the old piece's own space).
	/// </summary>
	public struct FoodSlicerOutput {
		public FoodInstance oldFoodInstance;
		public FoodInstance newFoodInstance;
		public FoodInstance rootFoodA;
		public FoodInstance rootFoodB;
		public Plane localSlicePlane;
		public bool Detach;

		public FoodSlicerOutput(FoodInstance oldFoodInstance) : this() {
			this.oldFoodInstance = oldFoodInstance;
		}

		/// <summary>
		/// The sides the cut left a root on: 2 after a cut, 0 after a miss or a trash piece.
		/// </summary>
		public int CutCount {
			get {
				return (rootFoodA != null ? 1 : 0) + (rootFoodB != null ? 1 : 0);
			}
		}
	}
}
