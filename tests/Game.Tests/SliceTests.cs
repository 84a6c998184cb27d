// Slicing: the knife's part (a tool not in this code) is done by calling
// FoodController.SliceFood, or FoodInstance.Cut, which walks the joined pieces and tells FoodDrag.
using NativeBox2D;
using UnityEngine;
using Xunit;

public class SliceTests
{
	// The least and greatest world x of the piece's mesh.
	static Vector2 Span(FoodInstance piece)
	{
		// A joined piece is drawn on its root's object, so the root's world matrix times the
		// piece's own objectTransform maps mesh vertices into world space.
		Matrix4x4 m = piece.rootFoodInstance.Object.trans.localToWorldMatrix * piece.objectTransform;
		// Starts at (MaxValue, MinValue), so the first vertex sets both ends.
		Vector2 span = new Vector2(float.MaxValue, float.MinValue);
		foreach (Vector3 v in piece.DisplayMesh.vertices) {
			float x = m.MultiplyPoint(v).x;
			span = new Vector2(Mathf.Min(span.x, x), Mathf.Max(span.y, x));
		}
		return span;
	}

	// An upward cut at x leaves the old piece left of it and puts the new one right of it.
	static void SplitAt(float x, FoodSlicerOutput cut)
	{
		// A clean cut crosses the outline twice.
		Assert.Equal(2, cut.CutCount);
		Assert.Equal(x, Span(cut.oldFoodInstance).y, 2);
		Assert.Equal(x, Span(cut.newFoodInstance).x, 2);
		// The new piece is its own root and is joined to nothing.
		Assert.Same(cut.newFoodInstance, cut.newFoodInstance.rootFoodInstance);
	}

	static FoodSlicerOutput Slice(FoodInstance piece, float x)
	{
		// A vertical line from y = -3 up to 8, drawn upward, which is the direction SplitAt
		// expects.
		return Table.Food.SliceFood(piece, new Vector2(x, -3), new Vector2(x, 8));
	}

	[Fact]
	public void ACutGivesTwoPiecesWhoseAreasAddUpAndWhoseMeshesSplitAtTheLine()
	{
		Table.Begin();
		FoodInstance tomato = Table.Take("Tomato", -6).Instance;
		// The cut is 0.3 right of the collider's centre, so the two areas differ.
		float whole = tomato.HullArea, x = tomato.GetColliderPos().x + 0.3f;
		FoodSlicerOutput cut = Slice(tomato, x);
		SplitAt(x, cut);
		Assert.Same(tomato, cut.oldFoodInstance);
		Assert.Equal(whole, tomato.HullArea + cut.newFoodInstance.HullArea, 3);
		Assert.Equal(2, Table.Food.activeFood.Count);
	}

	[Theory]
	[InlineData(1f)]
	[InlineData(-1f)]
	public void APieceHeldWhileCutStaysHeldByTheHalfUnderTheFinger(float side)
	{
		Table.Begin();
		FoodGameObject tomato = Table.Take("Tomato", -6);
		// The finger goes down 0.8 from the box centre, to the right for side 1 and to the left
		// for -1.
		Play.More("press 1 " + Table.At(tomato.colBox.bounds.center + Vector3.right * side * 0.8f), "wait 0.3");
		// Cuts 0.5 from the drag point toward the other side. For side = 1 with the drag at 2, the
		// cut falls at 1.5, so the finger is in the right piece, which is the new one.
		float x = tomato.drag.Position().x - side * 0.5f;
		FoodSlicerOutput cut = tomato.Instance.Cut(new Vector2(x, -3), new Vector2(x, 8), null);
		SplitAt(x, cut);
		FoodGameObject under = side > 0 ? cut.newFoodInstance.Object : tomato, other = side > 0 ? tomato : cut.newFoodInstance.Object;
		Assert.True(under.drag.Dragging());
		Assert.False(other.drag.Dragging());
		Play.More("move 1 " + Table.At(new Vector3(-4, 6, 0)), "wait 1");
		Assert.True(Vector3.Distance(under.trans.position, new Vector3(-4, 6.5f, 0)) < 1f);
	}

	[Fact]
	public void ACutAcrossACombinedPieceCutsThePieceItCrosses()
	{
		// Table.Combine gives a tomato with a carrot joined to it.
		FoodInstance tomato = Table.Combine(out _).Instance, carrot = Table.Joined(tomato);
		Vector2 before = Span(tomato);
		// Cuts midway between the two right edges. If the tomato ends at 1 and the carrot at 3, x
		// = 2 and only the carrot is crossed.
		float area = carrot.HullArea, x = (before.y + Span(carrot).y) / 2;
		FoodSlicerOutput cut = tomato.Cut(new Vector2(x, -3), new Vector2(x, 8), null);
		SplitAt(x, cut);
		Assert.Same(carrot, cut.oldFoodInstance);
		Assert.Equal(area, carrot.HullArea + cut.newFoodInstance.HullArea, 3);
		// The tomato's own span is unchanged by the cut.
		Assert.Equal(before.x, Span(tomato).x, 3);
		Assert.Equal(before.y, Span(tomato).y, 3);
		// The half on the tomato's side stays joined to it, on its object and body.
		Assert.Same(tomato, carrot.rootFoodInstance);
		Assert.Equal(2, tomato.RootCountInstances());
		Assert.Same(carrot, tomato.Object.FindFoodInstanceForCollider(carrot.attachmentCollider));
		// The carrot's fixtures stay on the tomato's body.
		Assert.Equal(tomato.GetB2DBody(), B2D.GetBody(carrot.FixtureList));
		Vector2 hit = Vector2.zero;
		// A ray from 5 right of the cut, at the carrot's height, toward its centre first meets the
		// carrot at the cut line.
		Assert.True(B2D.RayCastFixtureList(carrot.FixtureList, carrot.FixtureCount, new Vector2(x + 5, carrot.GetColliderPos().y), carrot.GetColliderPos(), ref hit));
		Assert.Equal(x, hit.x, 2);
	}

	[Fact]
	public void AShortCutNearTheSideCapsItsFaceFromTheInsideRegionForItsOwnDirection()
	{
		Table.Begin();
		FoodInstance tomato = Table.Take("Tomato", -6).Instance;
		FoodBlueprint blueprint = tomato.OriginBlueprint;
		// Give the mesh depth, so the cut face gets a cap, and the two inside regions apart.
		Vector3[] vertices = blueprint.DisplayMesh.vertices;
		// Gives the mesh depth on one vertex.
		vertices[0].z = 0.5f;
		blueprint.DisplayMesh.vertices = vertices;
		blueprint.DisplayMesh.RecalculateBounds();
		// UVs marked by region: x from 10 to 11 means horizontal, 20 and up means vertical.
		blueprint.HorizontalInsideOffset = new Vector2(10, 0);
		blueprint.VerticalInsideOffset = new Vector2(20, 0);
		blueprint.HorizontalInsideOffsetSize = blueprint.VerticalInsideOffsetSize = Vector2.one;
		// A short swipe up the tomato's own y axis, 1 right of its centre.
		Matrix4x4 m = tomato.Object.trans.localToWorldMatrix * tomato.objectTransform;
		// A swipe 0.005 long along the tomato's local y axis, at local x = 1.
		FoodSlicerOutput cut = Table.Food.SliceFood(tomato, m.MultiplyPoint(new Vector3(1, 0, 0)), m.MultiplyPoint(new Vector3(1, 0.005f, 0)));
		Assert.Equal(2, cut.CutCount);
		foreach (FoodInstance piece in new[] { cut.oldFoodInstance, cut.newFoodInstance }) {
			// Each piece gets cap UVs from the vertical region and none from the horizontal one.
			Assert.Contains(piece.DisplayMesh.uv, uv => uv.x >= 20);
			Assert.DoesNotContain(piece.DisplayMesh.uv, uv => uv.x >= 10 && uv.x <= 11);
		}
	}

	[Fact]
	public void AMissAndATrashPieceStayWhole()
	{
		Table.Begin();
		FoodInstance tomato = Table.Take("Tomato", -6).Instance;
		float x = tomato.GetColliderPos().x;
		// Five right of the centre, the line misses the food.
		FoodSlicerOutput miss = Slice(tomato, x + 5);
		Assert.Equal(0, miss.CutCount);
		Assert.False(miss.Detach);
		// With the food marked as trash, a cut gives no pieces. It reports Detach and hands back
		// the tomato itself as the new instance.
		tomato.OriginBlueprint.TrashObject = true;
		FoodSlicerOutput trash = Slice(tomato, x);
		Assert.Equal(0, trash.CutCount);
		Assert.True(trash.Detach);
		Assert.Same(tomato, trash.newFoodInstance);
		Assert.Single(Table.Food.activeFood);
		Assert.False(tomato.Sliced);
	}

	[Fact]
	public void PiecesOfOneFoodPastMaxSlicesFallAwayOldestFirst()
	{
		// MaxSlices is set to 2 in setup, before the first frame.
		Table.Begin(() => SimplyLimiter.Instance.DefaultFilter.MaxSlices = 2);
		Table.Food.MinimumValidBoxArea = 0.1f;
		FoodInstance tomato = Table.Take("Tomato", -6).Instance;
		// Two cuts at the tomato's centre leave three pieces. The oldest, the tomato, falls away,
		// and two stay, among them the first cut's new piece.
		FoodSlicerOutput first = Slice(tomato, tomato.GetColliderPos().x);
		Slice(tomato, tomato.GetColliderPos().x);
		Assert.True(tomato.Object.falling);
		Assert.Equal(2, Table.Food.activeFood.FindAll(f => !f.Object.falling).Count);
		Assert.False(first.newFoodInstance.Object.falling);
	}

	[Fact]
	public void TheSliceSplashPlaysItsClipAtTwiceItsSpeedThenHidesTheSlice()
	{
		Table.Begin();
		GameObject prefab = Host.Prefab("SliceSplash");
		Animation animation = prefab.AddComponent<Animation>();
		// A one-second clip that plays once.
		AnimationClip clip = new AnimationClip("Splash", 1f, WrapMode.Once);
		animation.AddClip(clip, clip.name);
		GameObject slice = new GameObject("Slice");
		slice.transform.SetParent(prefab.transform, false);
		SliceSplashEffect splash = prefab.AddComponent<SliceSplashEffect>();
		splash.animation = animation;
		splash.SliceRoot = slice.transform;
		splash.AnimationClip = clip;

		// FireEffect takes the effect by ref, and the test reads the splash back from it
		// afterward.
		ParticleEffect effect = splash;
		ParticleHub.Instance.FireEffect(ref effect, new Vector3(1, 2, 0), Quaternion.Euler(0, 270, 0), Color.red);
		Play.More("wait 0.1");
		splash = (SliceSplashEffect)effect;
		Assert.Equal(new Vector3(1, 2, 0), splash.trans.position);
		Assert.Equal(90f, splash.trans.eulerAngles.y, 2);
		// At twice the speed, the one-second clip lasts 0.5 s.
		Assert.Equal(2f, splash.animation[clip.name].speed);
		Assert.Equal(Vector3.one, splash.SliceRoot.localScale);
		// By 0.55 s in all, the clip has ended and the slice is scaled to zero.
		Play.More("wait 0.45");
		Assert.False(splash.animation.isPlaying);
		Assert.Equal(Vector3.zero, splash.SliceRoot.localScale);
	}
}
