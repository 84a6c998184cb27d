// The game's native physics plug-in: thin C functions over Box2D 2.4.1, called from B2D.cs.
#pragma once
#include <box2d/box2d.h>
#include <box2d/b2_distance.h>
#include <cstdint>

#define API extern "C" __attribute__((visibility("default")))

// Vector3 and Color32 as the engine lays them out; Vector2 crosses as b2Vec2.
struct V3 { float x, y, z; };
struct C32 { uint8_t r, g, b, a; };
