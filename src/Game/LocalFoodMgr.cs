/*
 * Seeds the map with InitResource worth of food and, every FoodSpawnTime seconds, tops it up by a
 * fraction of the shortfall from InitResource. The top-up is skipped when the remaining room under
 * MaxResource, after snake lengths are counted, falls below MinResource. New resource is spread
 * across grid cells so that each cell is filled up to an even share.
 */
using UnityEngine;

namespace Game
{
	public class LocalFoodMgr
	{
		private LocalScene _scene;

		private float _lastRefreshTime;

		//总资源数,已生成的大球不包括在内
		private int _totalRes;

		public int TotalRes
		{
			get { return _totalRes; }
			set { _totalRes = value; }
		}

		public LocalFoodMgr(LocalScene scene)
		{
			_scene = scene;
		}

		public void InitFoods()
		{
			AddFoods(_scene.MapConf.InitResource);
		}

		public void Update()
		{
			if (Time.realtimeSinceStartup - _lastRefreshTime > _scene.MapConf.FoodSpawnTime)
			{
				//产蛇体的时候，总资源表丢一些，防止连续死亡刷出较多的食物
				int snakesRes = 0;
				foreach (Snake snake in App.Game.Snakes)
				{
					snakesRes += snake.Length;
				}

				// This return skips updating _lastRefreshTime, so the check repeats every frame
				// until there is room.
				if (_scene.MapConf.MaxResource - TotalRes - snakesRes < _scene.MapConf.MinResource)
					return;
				// For example, InitResource 1000, TotalRes 600 and FoodSpawnRate 0.5 give 200.
				int count = (int)((_scene.MapConf.InitResource - TotalRes) * _scene.MapConf.FoodSpawnRate);
				if (count > 0)
				{
					AddFoods(count);
				}

				_lastRefreshTime = Time.realtimeSinceStartup;
			}
		}

		private void AddFoods(int resCount)
		{
			if (resCount <= 0)
				return;
			//所有网格平均摊分能量数
			int gridCount = _scene.Grids.Length * _scene.Grids[0].Length;
			// The +1 keeps the share above zero when resCount is smaller than the cell count. For
			// example, 1000 over 100 cells gives 11, and a cell already holding 4 receives 7 more.
			int avgRes = resCount / gridCount + 1;
			for (int i = 0; i < _scene.Grids.Length; i++)
			{
				for (int j = 0; j < _scene.Grids[i].Length; j++)
				{
					var grid = _scene.Grids[i][j];
					int oldRes = 0;
					foreach (int foodId in grid.FoodIDs)
					{
						Food food = App.Game.GetFood(foodId);
						if (food != null)
							oldRes += food.Res;
					}

					int thisRes = avgRes - oldRes;
					//除不尽的能量就不管了
					while (thisRes > 0)
					{
						var pos = new Vector3(Random.Range(grid.X + 0.1f, grid.X + 2.56f - 0.1f),
									Random.Range(grid.Y + 0.1f, grid.Y + 2.56f - 0.1f));
						// Picks only among the first six FoodConfig entries; the int Range upper
						// bound is exclusive.
						FoodConfig conf = FoodConfig.Arr[Random.Range(0, 6)];
						int res = Random.Range((int)GlobalConfig.Dic[102].Value, (int)GlobalConfig.Dic[103].Value);
						// Clamping keeps each cell from going over its share.
						if (res > thisRes)
							res = thisRes;
						var foodWrap = _scene.CreateFood(conf.Id, res, pos);
						App.Game.AddFood(foodWrap);
						grid.AddFood(foodWrap.Uid);
						thisRes -= res;
						TotalRes += res;
					}
				}
			}
		}
	}
}
