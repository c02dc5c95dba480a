using System;
using UnityEngine;
using TelleTor.GameServer.Models;

/// <summary>
/// The winner's final score over the game info screen: both players, the score, a cheer and the
/// winner movie. Its button hides it again.
/// </summary>
public class FinalScoreScreen : MonoBehaviour
{
	public UILabel player1Name;
	public UILabel player2Name;
	public UILabel lblScore;
	public WinnerMovie winnerMovie;

	Action didDismiss;

	public void Show(Action didDismiss, Challenge ch)
	{
		this.didDismiss = didDismiss;
		int player1Score, player2Score;
		ChallengeSystem.CountRightAnswers(ch, out player1Score, out player2Score);
		player1Name.text = ch.Player1DisplayName;
		player2Name.text = ch.Player2DisplayName;
		lblScore.text = player1Score + " - " + player2Score;
		gameObject.SetActive(true);

		if (GameSounds.instance != null)
		{
			GameSounds.instance.PlaySambaCheer();
		}
		winnerMovie.movTex.Play();
	}

	public void OnDismissButtonClicked()
	{
		gameObject.SetActive(false);
		if (didDismiss != null) didDismiss();
	}
}
