/*
 * Drives the game's rules on the loaded start scene: drawing questions, recording answers, sorting
 * the match list, the game info screen's marks and score, and the animation and music tweens. Year
 * and Options build questions, Match wraps them in an 18-question quiz seen as player 2, and Turn
 * encodes a mark string as turn JSON. Home and GameScreen bring a new phone to its settled home
 * screen, then make a challenge and its quiz active before they wake the game screen. Private
 * methods are reached through the reflective Call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelleTor.GameServer;
using TelleTor.GameServer.Models;
using UI;
using UI.Controllers;
using UI.ElementControllers;
using UnityEngine;
using Xunit;

/// <summary>The rules the game jobs rest on, driven on the start's scene.</summary>
public class GameRulesTests : GameTest
{
	const int P1 = 9001, P2 = 9002;	// no phone's user id

	/// <summary>
	/// A Type as target means a static call with a null instance; any other object is called as an
	/// instance. Public and non-public methods are both found.
	/// </summary>
	static object Call(object target, string method, params object[] args)
	{
		Type type = target as Type ?? target.GetType();
		return type.GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
			.Invoke(target is Type ? null : target, args);
	}

	/// <summary>
	/// The begin year goes into the subcategory, so questions with different ranges have different
	/// subcategories.
	/// </summary>
	static QuizQuestion Year(string category, int begin, int end, string right)
	{
		return new QuizQuestion { hint = "When?", category = category, subcategory = "Sub " + begin, yearBegin = begin, yearEnd = end, rightAnswer = right };
	}

	static QuizQuestion Options(string right, params string[] options)
	{
		return new QuizQuestion { hint = "Who?", category = "Players", subcategory = "Legends", rightAnswer = right, options = options };
	}

	/// <summary>
	/// Each mark is one answer: 'R' is right, 'T' is timed out, and any other letter is wrong. For
	/// example, "WTR" gives wrong, timed out, right.
	/// </summary>
	static string Turn(string marks)
	{
		GameTurnAnswerCollection answers = new GameTurnAnswerCollection();
		foreach (char m in marks) answers.Add(new GameTurnAnswers { answer = "x", rightAnswer = m == 'R', timedOut = m == 'T' });
		return answers.ToJSONString();
	}

	/// <summary>
	/// Padding fills the quiz to 18 questions with option questions whose right answer is "A". The
	/// test phone is player 2, and the quiz with seed 5 travels as ChallengeData text.
	/// </summary>
	static Challenge Match(int id, ChallengeState state, bool myTurn, params QuizQuestion[] questions)
	{
		Quiz quiz = new Quiz { seed = 5 };
		quiz.questions.AddRange(questions);
		while (quiz.questions.Count < 18) quiz.questions.Add(Options("A", "A", "B", "C", "D"));
		return new Challenge { ChallengeId = id, State = state, MyTurn = myTurn, YourPlayerNumber = 2,
			Player1Id = P1, Player1DisplayName = "Anna", Player2Id = P2, Player2DisplayName = "Bo", Turns = new List<ChallengeTurn>(), ChallengeData = quiz.ToString() };
	}

	/// <summary>The start's scene on a new phone, up to its settled home screen.</summary>
	void Home()
	{
		NewPhone();
	}

	/// <summary>Home, then the game screen switched on (its Awake run) for direct calls.</summary>
	GameScreenController GameScreen(Challenge ch)
	{
		Home();
		ChallengeSystem.Get().SetActiveChallengeObject(ch);
		ChallengeSystem.Get().SetActiveQuiz(Quiz.FromString(ch.ChallengeData));
		GameScreenController game = (GameScreenController)UIController.instance.gameScreen;
		game.gameObject.SetActive(true);
		return game;
	}

	/// <summary>
	/// The array is passed inside args. Reflection writes ref and out results back into args, so
	/// reading args[0] gets the filled array in either case.
	/// </summary>
	string[] Setup(GameScreenController game, int question)
	{
		ChallengeSystem.Get().localQuestionIndex = question;
		object[] args = { new string[4] };
		Call(game, "SetupQuestion", args);
		return (string[])args[0];
	}

	[Fact]
	public void SetupQuestionDrawsFourDistinctYearsWithTheRightOneTheSameForOneSeed()
	{
		GameScreenController game = GameScreen(Match(1, ChallengeState.Active, true,
			Year("FIFA World Cup", 1930, 2014, "1966"), Year("Clubs", 1890, 1910, "1899"), Year("Clubs", 1990, 1994, "1992")));
		// For each seed, both players draw with the same seed and must see the same buttons, so
		// the right year's place cannot differ between the two phones.
		for (int seed = 0; seed < 20; seed++)
		{
			string[][] drawn = new string[2][];
			for (int player = 0; player < 2; player++)
			{
				UnityEngine.Random.seed = seed;	// the quiz's seed, as OnActivating sets it
				drawn[player] = Setup(game, 0).Concat(Setup(game, 1)).ToArray();
			}
			Assert.Equal(drawn[0], drawn[1]);
			// The first four strings belong to question 0, and the next four to question 1.
			string[] worldCup = drawn[0].Take(4).ToArray(), clubs = drawn[0].Skip(4).ToArray();
			Assert.Equal(4, worldCup.Distinct().Count());
			Assert.Contains("1966", worldCup);
			Assert.All(worldCup, y => Assert.Contains(int.Parse(y), TimeSoccerQuizData.availableWorldCupYears));
			Assert.Equal(4, clubs.Distinct().Count());
			Assert.Contains("1899", clubs);
			// For the range 1890 to 1910, the test expects years from 1890 to 1909 only.
			Assert.All(clubs, y => Assert.InRange(int.Parse(y), 1890, 1909));
		}
		Assert.All(Setup(game, 2), b => Assert.Equal("", b));	// a range of 4: too few years
	}

	[Fact]
	public void AnAnswerIsRightWrongOrTimedOutAndAFourthIsRefused()
	{
		GameScreenController game = GameScreen(Match(1, ChallengeState.Active, true,
			Year("FIFA World Cup", 1930, 2014, "1966"), Options("Pelé", "Zico", "Pelé", "Kaká", "Romário"), Year("Clubs", 1890, 1910, "1899")));
		// The year buttons are fixed, so index 1 is 1966, the right year. For the option question,
		// index 2 is expected to read "Kaká", the third listed option.
		game.buttonNumbers = new[] { 1950, 1966, 1970, 1974 };
		int[] clicks = { 1, 2, -1 };	// the right year, a wrong option, the timer
		for (int q = 0; q < 3; q++)
		{
			game.answerEnabled = true;
			ChallengeSystem.Get().localQuestionIndex = q;
			Call(game, "OnAnswerButtonClicked", clicks[q]);
			Call(game, "OnAnswerButtonClicked", 3);	// locked until the next question
		}
		// Three answers are already recorded, so this fourth click must add nothing.
		game.answerEnabled = true;
		Call(game, "OnAnswerButtonClicked", 0);
		// A timer answer has empty text, right is false, and timed out is true.
		Assert.Equal(new[] { "1966 True False", "Kaká False False", " False True" },
			game.answers.Select(a => a.answer + " " + a.rightAnswer + " " + a.timedOut));
	}

	[Fact]
	public void TheMatchListHasMyTurnTheirTurnAndFinishedSections()
	{
		Home();
		// Only Active matches split by turn: 3 and 5 are mine, and 2 is theirs. Completed 1 goes
		// to finished, and the Inactive match 4 appears in no section.
		List<Challenge> all = new List<Challenge> {
			Match(1, ChallengeState.Completed, true), Match(2, ChallengeState.Active, false), Match(3, ChallengeState.Active, true),
			Match(4, ChallengeState.Inactive, true), Match(5, ChallengeState.Active, true) };
		Call(typeof(MatchListController), "FillListViewWithListViewItems", all);
		MatchListController list = MatchListController.instance;
		Assert.Equal(new[] { 3, 5 }, list.activeList.Select(e => e.currentChallenge.ChallengeId));
		Assert.Equal(new[] { 2 }, list.waitingList.Select(e => e.currentChallenge.ChallengeId));
		Assert.Equal(new[] { 1 }, list.completedList.Select(e => e.currentChallenge.ChallengeId));
		// Rows step 100 down across all three sections: four rows give 0, -100, -200 and -300.
		Assert.Equal(new[] { 0f, -100f, -200f, -300f },
			list.activeList.Concat(list.waitingList).Concat(list.completedList).Select(e => e.transform.localPosition.y));
		// The background is 144 plus 100 per row: 144 + 4 × 100 = 544.
		Assert.Equal(144 + 400, list.bg.height);
	}

	[Fact]
	public void AReplyLikeTheShownListNeedsNoFillHook()
	{
		Home();
		MatchListController.OnWantToFillListWithItems = null;	// its default, before a home screen sets it
		MatchListController.needsRecreateNoMatterWhat = false;
		// The list passed is the one already shown, and the fill hook is null. The test passes if
		// this call throws nothing.
		Call(typeof(MatchListController), "UpdateListWithChallenges", MatchListController.instance.currentShownChallenges);
	}

	[Fact]
	public void TheCategoryScreenIsInTestModeOnlyWhenAskedFor()
	{
		Home();
		Challenge ch = Match(1, ChallengeState.Active, true);
		ChallengeSystem.Get().SetActiveChallengeObject(ch);
		ChallengeSystem.Get().SetActiveQuiz(Quiz.FromString(ch.ChallengeData));
		GameInfoScreenController.curChallenge = ch;
		UIController ui = UIController.instance;
		foreach (bool testMode in new[] { true, false })
		{
			ui.GotoShowCategoryScreen(testMode);
			// The game screen must become current, with its transition finished, within 10 s.
			Assert.True(Player.RunUntil(() => ui.currentController == ui.gameScreen && !ui.isInTransition, 10f));
			Assert.Equal(testMode, ui.gameScreen.testMode);
			ui.GotoGameInfoScreen(false, false, false);
			Until("btnPlayGameLabel: Next round");
			// Waiting out the slide back keeps the next loop's screen change from starting during
			// a transition.
			Player.Wait(1);
		}
	}

	[Theory]
	[InlineData(ChallengeState.Active, true, "Play")]
	[InlineData(ChallengeState.Active, false, "Back")]
	[InlineData(ChallengeState.Completed, true, "Rematch")]
	[InlineData(ChallengeState.Inactive, true, "Next game")]
	public void GameInfoCountsTheScoreAndMarksEachPlayersAnswers(ChallengeState state, bool myTurn, string button)
	{
		Home();
		Challenge ch = Match(1, state, myTurn);
		// Player 1 played two turns and player 2 one, so round 1 is complete and round 2 has only
		// player 1's answers.
		ch.Turns.Add(new ChallengeTurn { UserId = P1, TurnNumber = 1, TurnData = Turn("RWR") });
		ch.Turns.Add(new ChallengeTurn { UserId = P2, TurnNumber = 1, TurnData = Turn("WTR") });
		ch.Turns.Add(new ChallengeTurn { UserId = P1, TurnNumber = 2, TurnData = Turn("RRR") });
		ch.Player1MaxTurn = 2;
		ch.Player2MaxTurn = 1;
		GameInfoScreenController.curChallenge = ch;
		UIController.instance.GotoGameInfoScreen(false, false, false);
		string screen = Until("btnPlayGameLabel: " + button);
		// Each "Rounds" line holds six marks, one per answer. The test reads the mark character 12
		// places after the line's '['.
		string[] marks = screen.Split('\n').Where(l => l.Contains("Rounds")).Select(l => l.Substring(l.IndexOf('[') + 12, 1)).ToArray();
		// Round 1 reads RWR for player 1 and WWR for player 2, so the timed-out answer shows as W.
		// Round 2 reads RRR and then UUU for the turn not yet played. Rounds 3 to 6 are all U.
		Assert.Equal("RWRWWR" + "RRRUUU" + string.Concat(Enumerable.Repeat("UUUUUU", 4)), string.Concat(marks));
		// Player 1 has 2 + 3 = 5 right answers and player 2 has 1, printed as player 1 first.
		Assert.Contains("lblScore: 5 - 1", screen);
		// The two played rounds are at full alpha, and the four unplayed rounds are at 0.333.
		Assert.Equal(new[] { 1f, 1f, 0.333f, 0.333f, 0.333f, 0.333f },
			UIController.instance.gameInfoScreen.GetComponentsInChildren<GameInfoRoundElement>().Select(r => r.GetComponent<UISprite>().alpha));
	}

	/// <summary>
	/// Each tween fades alpha linearly from 0 to 1 over two keys and starts at once. Tweens made by
	/// this helper share the name passed in.
	/// </summary>
	static UIAnimation Tween(string name)
	{
		UIAnimation anim = new GameObject(name).AddComponent<UIAnimation>();
		anim.name = name;
		foreach (float t in new[] { 0f, 1f })
			anim.definedKeys.Add(new UIAnimationKey_Transform { t = t, _alpha = t, alpha = true, ease = EaseType.EaseLinear });
		anim.PlayFromStart(null, null);
		return anim;
	}

	[Fact]
	public void AGroupKeepsOneAnimationANameAlsoWhenOneIsAddedWhileStepping()
	{
		StartPhone();
		UIAnimationGroup group = new GameObject("group").AddComponent<UIAnimationGroup>();
		UIAnimation first = Tween("fade"), second = Tween("fade");
		HashSet<string> stepped = new HashSet<string>();
		first.targetDelegate = (t, a) => { stepped.Add("first"); group.AddAnimation(second); };	// replaces itself
		second.targetDelegate = (t, a) => stepped.Add("second");
		group.AddAnimation(first);
		group.Activate();
		// The first step runs only first's delegate, which adds second under the same name "fade".
		Player.Wait(0.25f);
		group.StepAndApply();
		stepped.Clear();
		group.StepAndApply();
		// After the replacement, only second steps. The group keeps one animation per name.
		Assert.Equal(new[] { "second" }, stepped);
	}

	[Fact]
	public void AnAnimationNeedsTwoKeysAndItsAlphaKeysInterpolateForADelegate()
	{
		StartPhone();
		UIAnimation anim = new GameObject("anim").AddComponent<UIAnimation>();
		anim.Alpha(0f);
		anim.EndDefine();	// no keys: undefined, so a step does nothing
		// With no keys, the step still returns true and changes nothing.
		Assert.True(anim.StepAndApply());

		anim.Alpha(0f);
		anim.ease = EaseType.EaseLinear;
		// Keys at t = 0 (alpha 0.2) and t = 1 (alpha 1). At 0.25 s, a linear ease gives 0.2 + 0.25
		// × 0.8 = 0.4.
		anim.InsertKey_Alpha(0f, 0.2f, EaseType.EaseLinear);
		anim.InsertKey_Alpha(1f, 1f, EaseType.EaseLinear);
		anim.EndDefine();
		anim.PlayFromStart(null, null);
		Player.Wait(0.25f);
		float alpha = -1f;
		anim.StepAndApplyWithDelegateAsTarget(a => alpha = a);
		Assert.Equal(0.4f, alpha, 3);
	}

	[Fact]
	public void ScreenFadesLeaveNoFinishedTweensBehind()
	{
		Home();
		Player.Wait(1);
		// One second after the home screen settles, the object that holds screen fades must carry
		// no animation components.
		Assert.Empty(GameObject.Find("!StaticAnimations").GetComponents<UIAnimation>());
	}

	[Fact]
	public void MusicFadesToTheMenuVolume()
	{
		Home();
		GameSounds sounds = GameSounds.instance;
		sounds.backgroundMusic = new AudioClip();
		sounds.musicSource.enabled = true;
		sounds.menuVolume = 0.5f;
		sounds.SetMenu();
		Player.Wait(2.5f);
		// After 2.5 s of fading, the music source must sit at the menu volume of 0.5.
		Assert.Equal(0.5, sounds.musicSource.volume, 3);
	}

	[Fact]
	public void AnAnimationInterpolatesBetweenTheKeysAroundItsTime()
	{
		StartPhone();
		UIAnimation anim = new GameObject("anim").AddComponent<UIAnimation>();
		anim.ease = EaseType.EaseLinear;
		// Keys are (0, 0), (0.5, 1) and (1, 0.5). Between keys, alpha is interpolated linearly in
		// time.
		foreach (float[] key in new[] { new[] { 0f, 0f }, new[] { 0.5f, 1f }, new[] { 1f, 0.5f } })
			anim.definedKeys.Add(new UIAnimationKey_Transform { t = key[0], _alpha = key[1], alpha = true, ease = EaseType.EaseLinear });
		float alpha = -1f;
		int done = 0;
		anim.targetDelegate = (t, a) => alpha = a;
		anim.PlayFromStart(null, () => done++);
		// At 0.75 s, the time is halfway from 1 to 0.5, giving 0.75. At 1.25 s, the time is past
		// the last key, so the value holds at 0.5.
		float[] expected = { 0.5f, 1f, 0.75f, 0.5f, 0.5f };	// at 0.25, 0.5, 0.75, 1 and 1.25 s
		foreach (float value in expected)
		{
			Player.Wait(0.25f);
			anim.StepAndApply();
			Assert.Equal(value, alpha, 3);
		}
		// The end callback ran once, although the animation was stepped twice at or past its end.
		Assert.Equal(1, done);

		anim.ease = EaseType.EaseInOutQuad;	// 0.25 s eases to 0.125: a quarter of the way to the middle key
		anim.PlayFromStart(null, null);
		Player.Wait(0.25f);
		anim.StepAndApply();
		Assert.Equal(0.25f, alpha, 3);
	}
}
