using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The quiz questions, read from Resources/TimeSoccerQuizData.json: an array of subcategories
/// {"category", "subcategory", "questions": [{"hint", "rightAnswer", "range": [begin, end]} or
/// {"hint", "rightAnswer", "options": [four texts]}]}.
/// </summary>
public class TimeSoccerQuizData : MonoBehaviour {

	public static TimeSoccerQuizData instance;

	// the years a FIFA World Cup was played
	public static int[] availableWorldCupYears = {
		1930, 1934, 1938, 1950, 1954, 1958, 1962, 1966, 1970, 1974, 1978,
		1982, 1986, 1990, 1994, 1998, 2002, 2006, 2010, 2014
	};

	List<List<TimeSoccerQuizQuestionData>> subcategories = new List<List<TimeSoccerQuizQuestionData>>();

	void Awake() {
		instance = this;
		subcategories.Clear();
		JSONNode json = JSON.Parse(Resources.Load<TextAsset>("TimeSoccerQuizData").text);
		foreach (JSONNode sub in json.AsArray) {
			var category = new TimeSoccerQuizQuestionData.Category() {
				category = sub["category"].Value,
				subcategory = sub["subcategory"].Value
			};
			var questions = new List<TimeSoccerQuizQuestionData>();
			foreach (JSONNode q in sub["questions"].AsArray) {
				var question = new TimeSoccerQuizQuestionData() {
					hint = q["hint"].Value,
					rightAnswer = q["rightAnswer"].Value,
					category = category
				};
				JSONArray range = q["range"].AsArray;
				if (range != null) {
					question.randomRangeBegin = range[0].AsInt;
					question.randomRangeEnd = range[1].AsInt;
				}
				JSONArray options = q["options"].AsArray;
				if (options != null && options.Count > 0) {
					var texts = new List<string>();
					foreach (JSONNode option in options) {
						texts.Add(option.Value);
					}
					question.options = texts.ToArray();
				}
				questions.Add(question);
			}
			subcategories.Add(questions);
		}
	}

	/// <summary>
	/// 18 questions: six rounds of three, each round's three from one subcategory (six different
	/// subcategories), drawn with UnityEngine.Random so that one seed gives one draw.
	/// </summary>
	public List<TimeSoccerQuizQuestionData> GetRandomQuestions() {
		int perRound = ChallengeSystem.numQuestionsPerTurnPerRound;
		var pool = subcategories.Where(s => s.Count >= perRound).ToList();
		var result = new List<TimeSoccerQuizQuestionData>();
		for (int round = 0; round < Quiz.numQuestionsTotal / perRound && pool.Count > 0; round++) {
			int pick = Random.Range(0, pool.Count);
			var left = new List<TimeSoccerQuizQuestionData>(pool[pick]);
			pool.RemoveAt(pick);
			for (int i = 0; i < perRound; i++) {
				int q = Random.Range(0, left.Count);
				result.Add(left[q]);
				left.RemoveAt(q);
			}
		}
		return result;
	}
}
