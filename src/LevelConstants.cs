/*
 * Shared level settings: an 8-row by 6-column grid, a grid size vector, the kill-zone layer name
 * and the projectile size.
 */
using UnityEngine;

public class LevelConstants
{
    public const int NUM_ROWS = 8;
    public const int NUM_COLUMNS = 6;
    public static readonly Vector3 GRID_SIZE = new Vector3(128, 128, 1);
    public const string KILL_ZONE_LAYER_NAME = "KillZone";
    public const float PROJECTILE_SIZE = 14.4f;
}
