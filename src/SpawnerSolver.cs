using UnityEngine;

/// <summary>
/// Chooses how spawn positions are spread across the buffer amount.
/// </summary>
public enum SpawnerSolver {
    Linear, // linear interpolation over buffer amount
    Circular, // interpolation in angle over buffer amount
}
