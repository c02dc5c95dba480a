/*
 * Holds the labels, per-player round sprites and Challenge for one game-info round; SetAlpha needs
 * a UISprite on this same object.
 */
using UnityEngine;
using TelleTor.GameServer.Models;

namespace UI.ElementControllers
{
	public class GameInfoRoundElement : MonoBehaviour
	{
		public UILabel lblRoundInfo;
		public UILabel lblCat;
		public UISprite[] player1Rounds;
		public UISprite[] player2Rounds;
		public Challenge challenge;

		public void Init(Challenge c)
		{
			challenge = c;
		}

		public void SetAlpha(float a)
		{
			gameObject.GetComponent<UISprite>().alpha = a;
		}
	}
}
