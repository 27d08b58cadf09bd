/*
 * Drives one computer-controlled snake by its UID, re-checked no faster than the Robot config's
 * AvoidRate. Each check starts from the current heading, or a random one at most every 3 seconds,
 * then lets the first rule that applies override it: wall avoidance, then steering away from other
 * snakes, then heading for food. Only the chosen heading and the speed-up flag are written back.
 * When the snake dies or disappears, the AI waits 5 seconds and recreates it in the scene with the
 * same stored name, skin and ID.
 */
using System;
using UnityEngine;

namespace Game
{
	public class LocalAI
	{
		private LocalScene _scene;
		private Robot _conf;
		private int _snakeID;
		private string _name;
		private int _skinID;
		private bool _isDead;
		/// <summary>
		/// Starts at -1 so a snake missing before any recorded death is recreated on the first
		/// update, since any realtime minus -1 exceeds 5.
		/// </summary>
		private float _lastDeadTime = -1;
		private float _lastCheckTime = -1;
		/// <summary>
		/// Reset on every check where the AI is not speeding, so it marks when the current speed-up
		/// run began.
		/// </summary>
		private float _lastSpdUpTime = -1;
		private float _lastRandTime = -1;

		public LocalAI(Robot conf, int snakeID, string name, int skinID, LocalScene scene)
		{
			_snakeID = snakeID;
			_scene = scene;
			_name = name;
			_skinID = skinID;
			_conf = conf;
		}

		public void Update()
		{
			if (_snakeID <= 0)
				return;
			Snake self = App.Game.GetSnakeByUID(_snakeID);
			if (self == null || _isDead)
			{
				// Only the first update after death sets _isDead and _lastDeadTime, so the 5
				// second wait is counted from when death was noticed.
				if (Time.realtimeSinceStartup - _lastDeadTime > 5f)
				{
					// The stored _snakeID is passed in, and this AI's entry in LocalAIMgr is keyed
					// by that ID.
					var snake = _scene.CreateSnake(_name, _skinID, _snakeID);
					App.Game.AddSnake(snake);
					_isDead = false;
				}

				return;
			}

			if (self.IsDestroyed || self.DieTime > 0)
			{
				_isDead = true;
				_lastDeadTime = Time.realtimeSinceStartup;
				return;
			}

			// Checks are throttled, and _lastCheckTime is only set at the end of a full check, so
			// early returns keep retrying on every frame.
			if (Time.realtimeSinceStartup - _lastCheckTime <= _conf.AvoidRate)
				return;

			LocalScene.SceneGrid grid = self.SnakePoints[0].grid;

			var dir = self.WantedDir;
			if (Time.realtimeSinceStartup - _lastRandTime > 3f)
			{
				dir = LocalTools.GetRandDir();
				_lastRandTime = Time.realtimeSinceStartup;
			}

			bool spdUp = self.SpdUp;

			//撞墙了就躲避
			bool alterDir = CheckHitWall(self, ref dir);

			if (!alterDir)
			{
				//离开碰撞对象才加速
				alterDir = CheckHitOthers(self, ref dir);
				// After a collision dodge there is a 20% chance to start speeding; a food turn
				// below gives only 10%.
				if (alterDir && !spdUp)
				{
					spdUp = UnityEngine.Random.Range(0, 100) < 20;
				}
			}

			if (!alterDir)
			{
				alterDir = CheckEatFood(self, ref dir);
				if (alterDir && !spdUp)
				{
					spdUp = UnityEngine.Random.Range(0, 100) < 10;
				}
			}

			if (spdUp)
			{
				// Speed-up is cut once it has lasted over 1 second. For example, with the last
				// non-speeding check at t=10 and a check at t=11.2, 1.2 > 1 turns it off, and the
				// next check resets the timer.
				if (_lastSpdUpTime > 0 && Time.realtimeSinceStartup - _lastSpdUpTime > 1f)
				{
					spdUp = false;
				}
			}
			else
			{
				_lastSpdUpTime = Time.realtimeSinceStartup;
			}

			self.WantedDir = dir;
			// The scene is only told when the flag actually changes.
			if (spdUp != self.SpdUp)
			{
				_scene.SpdUpSnake(self.SnakeID, spdUp);
			}

			_lastCheckTime = Time.realtimeSinceStartup;
		}

		private bool CheckHitWall(Snake snake, ref Vector3 dir)
		{
			// Projects the head forward along the old WantedDir, not the random dir, by
			// AlterRanger plus radius. Dividing back by PIXELS2UNIT compares that point against
			// half the map size in pixels.
			Vector3 pos = snake.HeadPos + snake.WantedDir.normalized * (_conf.AlterRanger + snake.Radius) * Constant.PIXELS2UNIT;
			if (pos.x / Constant.PIXELS2UNIT <= -_scene.MapConf.Width / 2 || pos.x / Constant.PIXELS2UNIT >= _scene.MapConf.Width / 2)
			{
				// Mirrors only the component heading into the wall, for example (0.6, 0.8) hitting
				// a side wall becomes (-0.6, 0.8).
				dir = new Vector3(-snake.WantedDir.x, snake.WantedDir.y, 0).normalized;
				return true;
			}

			if (pos.y / Constant.PIXELS2UNIT <= -_scene.MapConf.Height / 2 || pos.y / Constant.PIXELS2UNIT >= _scene.MapConf.Height / 2)
			{
				dir = new Vector3(snake.WantedDir.x, -snake.WantedDir.y, 0).normalized;
				return true;
			}

			return false;
		}

		private bool CheckHitOthers(Snake snake, ref Vector3 dir)
		{
			LocalScene.SceneGrid grid = snake.SnakePoints[0].grid;
			if (grid == null)
				return false;
			Vector3 total = Vector3.zero;
			bool found = false;
			//找到附近
			for (int i = Math.Max(0, grid.I - 2); i <= Math.Min(_scene.Grids.Length - 1, grid.I + 2); i++)
			{
				for (int j = Math.Max(0, grid.J - 2); j <= Math.Min(_scene.Grids[i].Length - 1, grid.J + 2); j++)
				{
					foreach (var kv in _scene.Grids[i][j].SnakePoints)
					{
						//因为只生成蛇头会自动撞到对方，所以也不能躲避自己
						if (kv.Key == snake.SnakeID)
							continue;
						foreach (var p in kv.Value)
						{
							float otherRadius = p.snake.Radius;
							float dist = Vector3.Distance(p.pos, snake.HeadPos);
							if (dist < ((otherRadius + snake.Radius + _conf.AlterRanger) * Constant.PIXELS2UNIT))
							{
								// Each close point adds a unit vector pointing from it to the
								// head, so a point 2 units to the right adds (-1, 0). The sum
								// steers away from the combined threat.
								total += (snake.HeadPos - p.pos) / dist;
								found = true;
							}
						}
					}
				}
			}

			if (!found)
				return false;
			dir = total.normalized;
			return true;
		}

		private bool CheckEatFood(Snake snake, ref Vector3 dir)
		{
			LocalScene.SceneGrid grid = snake.SnakePoints[0].grid;
			if (grid == null)
				return false;
			//附近能量球优先级高于最近的
			int range = _conf.ResRanger / Constant.SCENE_GRIDE_SIZE;
			for (int i = Math.Max(0, grid.I - range); i <= Math.Min(_scene.Grids.Length - 1, grid.I + range); i++)
			{
				for (int j = Math.Max(0, grid.J - range); j <= Math.Min(_scene.Grids[i].Length - 1, grid.J + range); j++)
				{
					// These counters reset for each cell, so a cell qualifies only by its own
					// food. The first qualifying cell in row order wins, and the AI heads for its
					// largest food.
					int count = 0; //附近能量多过阈值的个数
					int maxRes = 0; //附近能量最多的
					int foodId = -1;
					foreach (int foodID in _scene.Grids[i][j].FoodIDs)
					{
						Food food = App.Game.GetFood(foodID);
						if (food.Res > GlobalConfig.Dic[11].Value)
						{
							count++;
							if (food.Res > maxRes)
							{
								maxRes = food.Res;
								foodId = food.FoodID;
							}
						}
					}

					if (count >= 5)
					{
						Vector3 pos = App.Game.GetFood(foodId).Pos;
						Vector3 target = pos - snake.HeadPos;
						//dir会被改成target方向
						dir = target.normalized;
						return true;
					}
				}
			}

			//球多的地方没找到(走到其他网格区域)，就找能量大的
			foreach (int id in grid.FoodIDs)
			{
				Food food = App.Game.GetFood(id);
				if (food.Res <= GlobalConfig.Dic[11].Value)
					continue;
				Vector3 target = food.Pos - snake.HeadPos;
				dir = target.normalized;
				return true;
			}

			return false;
		}
	}
}
