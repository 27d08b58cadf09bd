/*
 * Creates a given number of AI snakes and ticks each AI's Update every frame. Each gets a random
 * Robot config, a random name (picked by language tag when the location is OverSea) and a random
 * skin from that config's SkinGroup. AIs are stored by the snake ID the scene assigns. End drops
 * only the AI controllers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class LocalAIMgr
	{
		private LocalScene _scene;
		private Dictionary<int, LocalAI> _aiDic = new Dictionary<int, LocalAI>();

		public LocalAIMgr(LocalScene scene)
		{
			_scene = scene;
		}

		public void InitAIs(int count)
		{
			for (int i = 0; i < count; i++)
			{
				var conf = Robot.Arr[Random.Range(0, Robot.Arr.Count)];

				RandomName randomNameItem = RandomName.Arr[Random.Range(0, RandomName.Arr.Count)];

				var name = randomNameItem.PlayerName;
				if (ExportSetting.Location == LocationEnum.OverSea)
				{
					if (App.LangTag == "zh")
					{
						name = randomNameItem.PlayerName;
					}
					else if (App.LangTag == "tw")
					{
						name = randomNameItem.PlayerNameTw;
					}
					else
					{
						name = randomNameItem.PlayerNameEn;
					}
				}

				var skinId = conf.SkinGroup[Random.Range(0, conf.SkinGroup.Length)];
				// Passing -1 lets the scene pick the ID, which is read back from snake.SnakeID as
				// the dictionary key.
				var snake = _scene.CreateSnake(name, skinId, -1);
				App.Game.AddSnake(snake);
				var ai = new LocalAI(conf, snake.SnakeID, name, skinId, _scene);
				_aiDic.Add(snake.SnakeID, ai);
			}
		}

		public void Update()
		{
			foreach (var kv in _aiDic)
			{
				kv.Value.Update();
			}
		}

		public void End()
		{
			_aiDic.Clear();
		}
	}
}
