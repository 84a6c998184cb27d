// World, bodies, fixtures, the mouse joint, queries and the contact callbacks into the game.
// Booleans cross as 4-byte ints (the default marshalling of bool).
#include "NativeBox2D.h"
#include <set>

// Field for field the layouts of BodyDef, ShapeDef and MouseJointDef in src/NativeBox2D.
struct BodyDef {
	int32_t type; b2Vec2 position; float angle; b2Vec2 linearVelocity;
	float angularVelocity, linearDamping, angularDamping;
	int32_t allowSleep, awake, fixedRotation, bullet, active, userData;
	float gravityScale;
};
struct ShapeDef { int32_t categoryBits, maskBits, groupIndex; float density, friction, restitution; int32_t sensor; };
struct MouseJointDef { b2Body* bodyA; b2Body* bodyB; b2Vec2 target; float maxForce, frequencyHz, dampingRatio; int32_t collideConnected; };

typedef int (*FilterFn)(b2Fixture* a, b2Fixture* b);
typedef void (*ContactFn)(b2Body* a, b2Body* b, int layerA, int layerB);
typedef void (*PostSolveFn)(b2Body* a, b2Body* b, int layerA, int layerB, const b2ContactImpulse* impulse);

static FilterFn filterFn;
static ContactFn beginFn, endFn;
static PostSolveFn postSolveFn;
// Joints Box2D freed along with one of their bodies; DestroyJoint on them does nothing.
static std::set<b2Joint*> freedJoints;
// Fixtures alive now: a query on a fixture freed since (with its body or its list) finds nothing.
static std::set<b2Fixture*> liveFixtures;

static int Layer(b2Body* b) { return (int)b->GetUserData().pointer; }

struct Filter : b2ContactFilter {
	bool ShouldCollide(b2Fixture* a, b2Fixture* b) override {
		return filterFn ? filterFn(a, b) != 0 : b2ContactFilter::ShouldCollide(a, b);
	}
};

struct Listener : b2ContactListener {
	static void Report(ContactFn fn, b2Contact* c) {
		if (!fn) return;
		b2Body* a = c->GetFixtureA()->GetBody(); b2Body* b = c->GetFixtureB()->GetBody();
		fn(a, b, Layer(a), Layer(b));
	}
	void BeginContact(b2Contact* c) override { Report(beginFn, c); }
	void EndContact(b2Contact* c) override { Report(endFn, c); }
	void PostSolve(b2Contact* c, const b2ContactImpulse* impulse) override {
		if (!postSolveFn) return;
		b2Body* a = c->GetFixtureA()->GetBody(); b2Body* b = c->GetFixtureB()->GetBody();
		postSolveFn(a, b, Layer(a), Layer(b), impulse);
	}
};

struct Destruction : b2DestructionListener {
	void SayGoodbye(b2Joint* j) override { freedJoints.insert(j); }
	void SayGoodbye(b2Fixture* f) override { liveFixtures.erase(f); }
};

static Filter filter;
static Listener listener;
static Destruction destruction;

// World
API b2World* CreateWorld(b2Vec2 gravity) {
	b2World* w = new b2World(gravity);
	w->SetContactFilter(&filter);
	w->SetContactListener(&listener);
	w->SetDestructionListener(&destruction);
	return w;
}
API void DestroyWorld(b2World* w) { delete w; freedJoints.clear(); liveFixtures.clear(); }
API void SetGravity(b2World* w, b2Vec2 g) { w->SetGravity(g); }
API void Step(b2World* w, float dt, int velocityIterations, int positionIterations) { w->Step(dt, velocityIterations, positionIterations); }
API void SetContactFilter(FilterFn fn) { filterFn = fn; }
API void SetContactListener(ContactFn begin, ContactFn end, PostSolveFn postSolve) { beginFn = begin; endFn = end; postSolveFn = postSolve; }

// Bodies
API b2Body* CreateBody(b2World* w, BodyDef d) {
	b2BodyDef bd;
	bd.type = (b2BodyType)d.type;
	bd.position = d.position;
	bd.angle = d.angle;
	bd.linearVelocity = d.linearVelocity;
	bd.angularVelocity = d.angularVelocity;
	bd.linearDamping = d.linearDamping;
	bd.angularDamping = d.angularDamping;
	bd.allowSleep = d.allowSleep;
	bd.awake = d.awake;
	bd.fixedRotation = d.fixedRotation;
	bd.bullet = d.bullet;
	bd.enabled = d.active;
	bd.userData.pointer = (uintptr_t)d.userData;
	bd.gravityScale = d.gravityScale;
	return w->CreateBody(&bd);
}
API void DestroyBody(b2World* w, b2Body* b) { if (b) w->DestroyBody(b); }
API void GetPosition(b2Body* b, b2Vec2* p) { *p = b->GetPosition(); }
API float GetAngle(b2Body* b) { return b->GetAngle(); }
API void SetTransform(b2Body* b, b2Vec2 p, float angle) { b->SetTransform(p, angle); }
API void GetLinearVelocity(b2Body* b, b2Vec2* v) { *v = b->GetLinearVelocity(); }
// The juicer sets its floor's velocity from its first frame, before it has read the body: a
// zero body is let be, as DestroyBody does.
API void SetLinearVelocity(b2Body* b, b2Vec2 v) { if (b) b->SetLinearVelocity(v); }
API float GetAngularVelocity(b2Body* b) { return b->GetAngularVelocity(); }
API void SetAngularVelocity(b2Body* b, float w) { b->SetAngularVelocity(w); }
API float GetMass(b2Body* b) { return b->GetMass(); }
API void ApplyForce(b2Body* b, b2Vec2 force, b2Vec2 point) { b->ApplyForce(force, point, true); }
API void ApplyForceToCenter(b2Body* b, b2Vec2 force) { b->ApplyForceToCenter(force, true); }
API void SetGravityScale(b2Body* b, float scale) { b->SetGravityScale(scale); }
API void SetAwake(b2Body* b, int awake) { b->SetAwake(awake != 0); }
API b2Body* GetBody(b2Fixture* f) { return liveFixtures.count(f) ? f->GetBody() : nullptr; }
API int GetUserData(b2Body* b) { return Layer(b); }

// Fixtures. Box2D puts a new fixture at the head of its body's list, so the fixtures made by one
// call are the first ones of GetFixtureList right after it, and stay a run: the first plus a count.
static b2Fixture* MakeFixture(b2Body* b, const ShapeDef& d, const b2Shape* shape) {
	b2FixtureDef fd;
	fd.shape = shape;
	fd.density = d.density;
	fd.friction = d.friction;
	fd.restitution = d.restitution;
	fd.isSensor = d.sensor;
	fd.filter.categoryBits = (uint16)d.categoryBits;
	fd.filter.maskBits = (uint16)d.maskBits;
	fd.filter.groupIndex = (int16)d.groupIndex;
	b2Fixture* f = b->CreateFixture(&fd);
	liveFixtures.insert(f);
	return f;
}
// One polygon fixture per triangle (3 vertices each); triangles too small for Box2D are skipped.
// Returns the number of fixtures made.
API int AddTriangleFixtures(b2Body* b, ShapeDef d, const b2Vec2* v, int count) {
	int made = 0;
	const float slop2 = b2_linearSlop * b2_linearSlop;
	for (int i = 0; i + 2 < count; i += 3) {
		const b2Vec2* t = v + i;
		if (b2DistanceSquared(t[0], t[1]) < slop2 || b2DistanceSquared(t[1], t[2]) < slop2 || b2DistanceSquared(t[2], t[0]) < slop2) continue;
		if (b2Abs(b2Cross(t[1] - t[0], t[2] - t[0])) < 2e-5f) continue;
		b2PolygonShape shape;
		shape.Set(t, 3);
		MakeFixture(b, d, &shape);
		made++;
	}
	return made;
}
API b2Fixture* AddBoxFixture(b2Body* b, ShapeDef d, b2Vec2 halfSize, b2Vec2 center, float angle) {
	b2PolygonShape shape;
	shape.SetAsBox(halfSize.x, halfSize.y, center, angle);
	return MakeFixture(b, d, &shape);
}
API b2Fixture* GetFixtureList(b2Body* b) { return b->GetFixtureList(); }
API void RemoveFixtureListFromBody(b2Body* b, b2Fixture* first, int count) {
	for (int i = 0; i < count && first; i++) {
		b2Fixture* next = first->GetNext();
		liveFixtures.erase(first);
		b->DestroyFixture(first);
		first = next;
	}
}
API void SetSensor(b2Body* b, int sensor) {
	for (b2Fixture* f = b->GetFixtureList(); f; f = f->GetNext()) f->SetSensor(sensor != 0);
}

// Mouse joint
API b2Joint* CreateMouseJoint(b2World* w, MouseJointDef d) {
	b2MouseJointDef jd;
	jd.bodyA = d.bodyA;
	jd.bodyB = d.bodyB;
	jd.target = d.target;
	jd.maxForce = d.maxForce;
	jd.collideConnected = d.collideConnected;
	b2LinearStiffness(jd.stiffness, jd.damping, d.frequencyHz, d.dampingRatio, d.bodyA, d.bodyB);
	b2Joint* j = w->CreateJoint(&jd);
	freedJoints.erase(j);
	return j;
}
API void MouseJointSetTarget(b2MouseJoint* j, b2Vec2 target) { if (!freedJoints.count(j)) j->SetTarget(target); }
API void DestroyJoint(b2World* w, b2Joint* j) {
	if (!j || freedJoints.erase(j)) return;
	w->DestroyJoint(j);
}

// Queries
// The closest hit of the segment p1-p2 on the run of fixtures.
API int RayCastFixtureList(b2Fixture* f, int count, b2Vec2 p1, b2Vec2 p2, b2Vec2* hit) {
	b2RayCastInput in;
	in.p1 = p1; in.p2 = p2; in.maxFraction = 1.0f;
	bool found = false;
	for (int i = 0; i < count && f; i++, f = f->GetNext()) {
		b2RayCastOutput out;
		if (f->RayCast(&out, in, 0)) { in.maxFraction = out.fraction; found = true; }
	}
	if (found) *hit = p1 + in.maxFraction * (p2 - p1);
	return found;
}
// The closest points of two fixtures; returns their distance (0 when they overlap).
static float Distance(b2Fixture* a, b2Fixture* b, b2Vec2* pa, b2Vec2* pb) {
	b2DistanceInput in;
	in.proxyA.Set(a->GetShape(), 0);
	in.proxyB.Set(b->GetShape(), 0);
	in.transformA = a->GetBody()->GetTransform();
	in.transformB = b->GetBody()->GetTransform();
	in.useRadii = true;
	b2SimplexCache cache;
	cache.count = 0;
	b2DistanceOutput out;
	b2Distance(&out, &cache, &in);
	*pa = out.pointA; *pb = out.pointB;
	return out.distance;
}
API int TestOverLapFixtures(b2Fixture* a, b2Fixture* b, b2Vec2* pa, b2Vec2* pb) {
	if (!liveFixtures.count(a) || !liveFixtures.count(b)) return 0;
	return Distance(a, b, pa, pb) < 10.0f * b2_epsilon;
}
// Over every pair of the two bodies' fixtures: the closest points, true when some pair overlaps.
API int TestOverLap(b2Body* a, b2Body* b, b2Vec2* pa, b2Vec2* pb) {
	float best = b2_maxFloat;
	*pa = a->GetPosition(); *pb = b->GetPosition();
	for (b2Fixture* fa = a->GetFixtureList(); fa; fa = fa->GetNext())
		for (b2Fixture* fb = b->GetFixtureList(); fb; fb = fb->GetNext()) {
			b2Vec2 qa, qb;
			float d = Distance(fa, fb, &qa, &qb);
			if (d < best) { best = d; *pa = qa; *pb = qb; }
			if (d < 10.0f * b2_epsilon) return 1;
		}
	return 0;
}
