// The two slicers: the body hull (a triangle list) and the display mesh, cut by the line start-end
// (for the mesh, by the vertical plane through it). Side A is where dot(n, p - start) > 0 with
// n = (dir.y, -dir.x), as FoodController's Plane(normal, start).GetSide; side B is the rest.
// The results of the last slice stay here until the Retrieve call copies them out.
#include "NativeBox2D.h"
#include <cmath>
#include <cstring>
#include <map>
#include <utility>
#include <vector>

struct BodySlicerOutput { int result, vertexCountA, vertexCountB; float areaA, areaB; };
struct MeshSlicerOutput { int verticesACount, verticesBCount, indicesACount, indicesBCount; float hullCenterX, hullCenterY, hullCenterZ; };

template <class T> static void CopyOut(T* dst, const std::vector<T>& src, size_t max = SIZE_MAX) {
	if (!src.empty()) memcpy(dst, src.data(), std::min(src.size(), max) * sizeof(T));
}

static std::vector<b2Vec2> hullSide[2];

API BodySlicerOutput SliceBody(b2Vec2 start, b2Vec2 end, const b2Vec2* hull, int count) {
	b2Vec2 n(end.y - start.y, start.x - end.x);
	float area[2] = { 0, 0 };
	for (int s = 0; s < 2; s++) hullSide[s].clear();
	for (int i = 0; i + 2 < count; i += 3) {
		const b2Vec2* t = hull + i;
		float d[3];
		for (int k = 0; k < 3; k++) d[k] = b2Dot(n, t[k] - start);
		for (int s = 0; s < 2; s++) {
			// Clip the triangle to side s, then fan the polygon (3 or 4 corners) into triangles.
			b2Vec2 poly[4];
			int m = 0;
			for (int k = 0; k < 3; k++) {
				int k1 = (k + 1) % 3;
				bool in0 = (d[k] > 0) == (s == 0), in1 = (d[k1] > 0) == (s == 0);
				if (in0) poly[m++] = t[k];
				if (in0 != in1) poly[m++] = t[k] + (d[k] / (d[k] - d[k1])) * (t[k1] - t[k]);
			}
			for (int k = 1; k + 1 < m; k++) {
				float a = 0.5f * fabsf(b2Cross(poly[k] - poly[0], poly[k + 1] - poly[0]));
				if (a <= 1e-7f) continue;
				hullSide[s].push_back(poly[0]); hullSide[s].push_back(poly[k]); hullSide[s].push_back(poly[k + 1]);
				area[s] += a;
			}
		}
	}
	BodySlicerOutput o;
	o.result = (area[0] > 0) + (area[1] > 0);
	o.vertexCountA = (int)hullSide[0].size(); o.vertexCountB = (int)hullSide[1].size();
	o.areaA = area[0]; o.areaB = area[1];
	return o;
}

API void RetrieveSliceBodyVertices(b2Vec2* a, int countA, b2Vec2* b, int countB) {
	CopyOut(a, hullSide[0], countA);
	CopyOut(b, hullSide[1], countB);
}

struct Vert { V3 p; b2Vec2 uv; V3 n; C32 c; };

static Vert Lerp(const Vert& a, const Vert& b, float t) {
	auto f = [t](float x, float y) { return x + (y - x) * t; };
	auto c = [&](uint8_t x, uint8_t y) { return (uint8_t)lroundf(f(x, y)); };
	return { { f(a.p.x, b.p.x), f(a.p.y, b.p.y), f(a.p.z, b.p.z) }, { f(a.uv.x, b.uv.x), f(a.uv.y, b.uv.y) },
		{ f(a.n.x, b.n.x), f(a.n.y, b.n.y), f(a.n.z, b.n.z) }, { c(a.c.r, b.c.r), c(a.c.g, b.c.g), c(a.c.b, b.c.b), c(a.c.a, b.c.a) } };
}

struct MeshSide {
	std::vector<V3> v, n;
	std::vector<b2Vec2> uv;
	std::vector<C32> c;
	std::vector<int> idx;
	// Key (i, -1): original vertex i; (i, j), i < j: the cut point on edge i-j.
	std::map<std::pair<int, int>, int> map;
	void Clear() { v.clear(); n.clear(); uv.clear(); c.clear(); idx.clear(); map.clear(); }
	int Add(const Vert& x) { v.push_back(x.p); uv.push_back(x.uv); n.push_back(x.n); c.push_back(x.c); return (int)v.size() - 1; }
	int Get(std::pair<int, int> key, const Vert& x) {
		auto it = map.find(key);
		if (it != map.end()) return it->second;
		return map[key] = Add(x);
	}
};

static MeshSide meshSide[2];

API MeshSlicerOutput SliceMesh(const V3* vertices, int vcount, const int* indices, int icount, const b2Vec2* uvs, int uvcount,
	const V3* normals, int ncount, const C32* colors, int ccount, V3 start, V3 end, int xProjection,
	V3 boundsMin, V3 boundsMax, b2Vec2 insideOffset, b2Vec2 insideSize) {
	b2Vec2 n(end.y - start.y, start.x - end.x);
	auto vert = [&](int i) {
		Vert x = { vertices[i], b2Vec2(0, 0), { 0, 0, 0 }, { 255, 255, 255, 255 } };
		if (i < uvcount) x.uv = uvs[i];
		if (i < ncount) x.n = normals[i];
		if (i < ccount) x.c = colors[i];
		return x;
	};
	auto side = [&](int i) { return n.x * (vertices[i].x - start.x) + n.y * (vertices[i].y - start.y); };
	// The cut point on edge i-j, always computed from the lower index so both triangles agree.
	auto cut = [&](int i, int j) {
		if (i > j) std::swap(i, j);
		float di = side(i), dj = side(j);
		return std::make_pair(std::make_pair(i, j), Lerp(vert(i), vert(j), di / (di - dj)));
	};
	for (int s = 0; s < 2; s++) meshSide[s].Clear();
	std::vector<std::pair<Vert, Vert>> segments;
	for (int t = 0; t + 2 < icount; t += 3) {
		const int* tri = indices + t;
		float d[3];
		for (int k = 0; k < 3; k++) d[k] = side(tri[k]);
		for (int s = 0; s < 2; s++) {
			MeshSide& ms = meshSide[s];
			int poly[4], m = 0;
			Vert cuts[2];
			int cutCount = 0;
			for (int k = 0; k < 3; k++) {
				int k1 = (k + 1) % 3;
				bool in0 = (d[k] > 0) == (s == 0), in1 = (d[k1] > 0) == (s == 0);
				if (in0) poly[m++] = ms.Get(std::make_pair(tri[k], -1), vert(tri[k]));
				if (in0 != in1) {
					auto c = cut(tri[k], tri[k1]);
					poly[m++] = ms.Get(c.first, c.second);
					cuts[cutCount++] = c.second;
				}
			}
			for (int k = 1; k + 1 < m; k++) { ms.idx.push_back(poly[0]); ms.idx.push_back(poly[k]); ms.idx.push_back(poly[k + 1]); }
			if (s == 0 && cutCount == 2) segments.push_back(std::make_pair(cuts[0], cuts[1]));
		}
	}
	// The centre of the cut, or of the whole mesh when the plane misses it.
	V3 center = { 0, 0, 0 };
	int centerCount = segments.empty() ? vcount : (int)segments.size() * 2;
	for (auto& sg : segments) {
		center.x += sg.first.p.x + sg.second.p.x; center.y += sg.first.p.y + sg.second.p.y; center.z += sg.first.p.z + sg.second.p.z;
	}
	if (segments.empty()) for (int i = 0; i < vcount; i++) { center.x += vertices[i].x; center.y += vertices[i].y; center.z += vertices[i].z; }
	if (centerCount > 0) { center.x /= centerCount; center.y /= centerCount; center.z /= centerCount; }

	// Where the mesh has depth, cap each half's cut face: a fan from the centre over the cut
	// segments, facing away from its half, its uvs in the inside rectangle.
	if (boundsMin.z < boundsMax.z && !segments.empty()) {
		float len = sqrtf(n.x * n.x + n.y * n.y);
		auto capUv = [&](const V3& p) {
			float u = xProjection ? (p.x - boundsMin.x) / (boundsMax.x - boundsMin.x) : (p.y - boundsMin.y) / (boundsMax.y - boundsMin.y);
			float v = (p.z - boundsMin.z) / (boundsMax.z - boundsMin.z);
			return b2Vec2(insideOffset.x + u * insideSize.x, insideOffset.y + v * insideSize.y);
		};
		int r = 0, g = 0, b = 0, a = 0;
		for (auto& sg : segments) { r += sg.first.c.r; g += sg.first.c.g; b += sg.first.c.b; a += sg.first.c.a; }
		int sc = (int)segments.size();
		C32 centerColor = { (uint8_t)(r / sc), (uint8_t)(g / sc), (uint8_t)(b / sc), (uint8_t)(a / sc) };
		for (int s = 0; s < 2; s++) {
			MeshSide& ms = meshSide[s];
			float sign = s == 0 ? -1.0f : 1.0f;
			V3 normal = { sign * n.x / len, sign * n.y / len, 0 };
			auto capVert = [&](const V3& p, C32 c) { return ms.Add({ p, capUv(p), normal, c }); };
			int ci = capVert(center, centerColor);
			for (auto& sg : segments) {
				const V3 &p = sg.first.p, &q = sg.second.p;
				// Facing: the cross product of (p - centre) and (q - centre) along the cap's normal.
				float ex = p.x - center.x, ey = p.y - center.y, ez = p.z - center.z;
				float fx = q.x - center.x, fy = q.y - center.y, fz = q.z - center.z;
				float facing = (ey * fz - ez * fy) * normal.x + (ez * fx - ex * fz) * normal.y;
				int pi = capVert(p, sg.first.c), qi = capVert(q, sg.second.c);
				ms.idx.push_back(ci);
				ms.idx.push_back(facing >= 0 ? pi : qi);
				ms.idx.push_back(facing >= 0 ? qi : pi);
			}
		}
	}
	MeshSlicerOutput o;
	o.verticesACount = (int)meshSide[0].v.size(); o.verticesBCount = (int)meshSide[1].v.size();
	o.indicesACount = (int)meshSide[0].idx.size(); o.indicesBCount = (int)meshSide[1].idx.size();
	o.hullCenterX = center.x; o.hullCenterY = center.y; o.hullCenterZ = center.z;
	return o;
}

API void RetrieveSlicerOutput(V3* verticesA, V3* verticesB, b2Vec2* uvsA, b2Vec2* uvsB, int* indicesA, int* indicesB,
	V3* normalsA, V3* normalsB, C32* colorsA, C32* colorsB) {
	CopyOut(verticesA, meshSide[0].v); CopyOut(verticesB, meshSide[1].v);
	CopyOut(uvsA, meshSide[0].uv); CopyOut(uvsB, meshSide[1].uv);
	CopyOut(indicesA, meshSide[0].idx); CopyOut(indicesB, meshSide[1].idx);
	CopyOut(normalsA, meshSide[0].n); CopyOut(normalsB, meshSide[1].n);
	CopyOut(colorsA, meshSide[0].c); CopyOut(colorsB, meshSide[1].c);
}
