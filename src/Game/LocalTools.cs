/*
 * Random spawn helpers and a level radius conversion. Positions are in map pixels, while
 * GetRadisDis returns scene units.
 */
using UnityEngine;

namespace Game
{
    public class LocalTools
    {
        public static Vector3 GetRandPos(GameMapConfig mapConf)
        {
            // Keeps spawns at least one cell size away from every map edge.
            return new Vector3(Random.Range(-mapConf.Width / 2 + Constant.SCENE_GRIDE_SIZE, mapConf.Width / 2 - Constant.SCENE_GRIDE_SIZE),
                Random.Range(-mapConf.Height / 2 + Constant.SCENE_GRIDE_SIZE, mapConf.Height / 2 - Constant.SCENE_GRIDE_SIZE));
        }

        public static Vector3 GetRandDir()
        {
            // Returns a unit-length direction with random x and y.
            return new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
        }

        public static float GetRadisDis(LevelConfig lvConf)
        {
            return lvConf.Radius * 1f * Constant.PIXELS2UNIT;
        }
    }
}
