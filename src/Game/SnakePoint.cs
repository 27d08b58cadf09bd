/*
 * One point belonging to a snake, holding its position, movement direction, speed and scene grid
 * cell.
 */
using UnityEngine;

namespace Game
{
    public class SnakePoint
    {
        public Vector3 pos = Vector3.zero;//当前点位置
        public Vector3 dir = Vector3.zero;//运动方向
        public float spd = 0;//当前点速度
        public float lastDis = 0;//上一点的上一点距离
        public Snake snake;//所属蛇
        public LocalScene.SceneGrid grid;//所在网格
    }
}
