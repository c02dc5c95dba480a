using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[System.Serializable]
public class QuizQuestion {
	/// <summary>
	/// Uses an exact, case-sensitive comparison, and category must not be null.
	/// </summary>
	public bool IsWorldCup() {
		return category.Equals("FIFA World Cup");
	}
	
	public string rightAnswer;
	public int yearBegin;
	public int yearEnd;
	public string[] options;
	public string category;
	public string subcategory;
	public string hint = string.Empty;
	
	/// <summary>
	/// For example, yearBegin 1990 and yearEnd 2015 give "1990" and "2015" with no option keys.
	/// With 0 and 0, keys options_0 to options_3 are added, so options needs at least four entries.
	/// </summary>
	public Hashtable ToMap() {
		var map  = new Hashtable();
		
		// Prepending an empty string turns the int into text, which is what FromMap's string cast
		// and int.Parse expect.
		map["yearBegin"] = string.Empty + yearBegin;
		map["yearEnd"] = string.Empty + yearEnd;
		map["hint"] = string.Empty + WWW.EscapeURL(hint);
		map["rightAnswer"] = WWW.EscapeURL(rightAnswer);
        map["category"] = string.Empty + WWW.EscapeURL(category);
        map["subcategory"] = string.Empty + WWW.EscapeURL(subcategory);
		if (yearBegin == 0 && yearEnd == 0) {
			map["options_0"] = WWW.EscapeURL(options[0]);
			map["options_1"] = WWW.EscapeURL(options[1]);
			map["options_2"] = WWW.EscapeURL(options[2]);
			map["options_3"] = WWW.EscapeURL(options[3]);
		}
				
		return map;
	}
	
	/// <summary>
	/// Only a 0/0 question copies four options. For any other question, options stays null.
	/// </summary>
	public static QuizQuestion FromTimeQuizQuestion(TimeSoccerQuizQuestionData data) {
		var question = new QuizQuestion();
		question.hint = data.hint;
		question.rightAnswer = data.rightAnswer;
		question.yearBegin = data.randomRangeBegin;
		question.yearEnd = data.randomRangeEnd;
		question.category = data.category.category;
		question.subcategory = data.category.subcategory;
		if (data.randomRangeBegin == 0 && data.randomRangeEnd == 0) {
			question.options = new string[4];
			for (int i = 0; i < 4; i++) {
				question.options[i] = data.options[i];
			}
		}
		
		return question;
	}
	
	public static QuizQuestion FromMap(Hashtable map) {

        var newQuestion = new QuizQuestion();
		if (map == null) {
			Debug.LogError("Error map is null (FromMap)");
			return null;
		}
		
        // Only these six keys are checked, and if any is missing the method returns null. The
        // option keys are read later only for 0/0 questions.
        if (!map.Contains("yearBegin") ||
            !map.Contains("yearEnd") ||
            !map.Contains("hint") ||
            !map.Contains("rightAnswer") ||
            !map.Contains("category") ||
            !map.Contains("subcategory")) {
			Debug.LogError("Error the map we got didnt contain the data we needed : " + map);
            return null;
        }
         
		// The values must be strings holding integers, or the cast or int.Parse throws.
		newQuestion.yearBegin = int.Parse((string)map ["yearBegin"]); 
		newQuestion.yearEnd = int.Parse((string)map ["yearEnd"]); 
		newQuestion.hint = WWW.UnEscapeURL((string)map ["hint"]); 
		newQuestion.rightAnswer = WWW.UnEscapeURL((string)map ["rightAnswer"]);
        newQuestion.category = WWW.UnEscapeURL((string)map ["category"]);
        newQuestion.subcategory = WWW.UnEscapeURL((string)map ["subcategory"]);
		if (newQuestion.yearEnd == 0 && newQuestion.yearBegin == 0) {
			newQuestion.options = new string[4];
			newQuestion.options[0] = WWW.UnEscapeURL((string)map ["options_0"]); 
			newQuestion.options[1] = WWW.UnEscapeURL((string)map ["options_1"]); 
			newQuestion.options[2] = WWW.UnEscapeURL((string)map ["options_2"]); 
			newQuestion.options[3] = WWW.UnEscapeURL((string)map ["options_3"]); 
		}
		
		return newQuestion;
	}
	

	
	/// <summary>
	/// Encodes ToMap through MiniJSON. FromString reverses it.
	/// </summary>
	public string ToString() {
		var map = ToMap();
		return MiniJSON.jsonEncode(map);
	}
	
	public static QuizQuestion FromString(string json) {
		
		var map = MiniJSON.jsonDecode(json) as Hashtable;	
		return FromMap(map);
	}
	
}

[System.Serializable]
public class Quiz {
	public int seed;
	public List<QuizQuestion> questions = new List<QuizQuestion>();
	
	public int GetNumQuestions() {
		return questions.Count;
	}
	
	public QuizQuestion GetQuestionByIndex(int index) {
		if (questions.Count-1 < index) {
			Debug.LogError("Errrror index is out of range : " + index + " there is not so many questions abailable");
			return questions[index];
		}
		return questions[index];
	}
	
	/// <summary>
	/// In testMode, the list is padded with placeholder range questions up to index. For example,
	/// with a Count of 3 and index 5, three questions are added at indices 3, 4 and 5.
	/// </summary>
	public QuizQuestion GetQuestionByIndex(int index, bool testMode) {
		if (questions.Count-1 < index) {
			if (testMode) {
				// Add missing questions
				while(questions.Count-1 < index) {
					questions.Add(new QuizQuestion() {
						hint = "Some question",
						rightAnswer = "1998",
						yearBegin = 1990,
						yearEnd = 2015,
						category = "cat",
						subcategory = "subcat"
					});
				}
				return questions[index];
				
				
			} else {
				// Hit the error below 
				Debug.LogError("Errrror index is out of range : " + index + " there is not so many questions abailable");
			}
		}
		return questions[index];
	}
	
	public void AddQuestion (QuizQuestion question) {
		// Questions past the cap of 18 are logged and dropped.
		if (questions.Count >= Quiz.numQuestionsTotal) {
			Debug.LogError("Error cannot add more questions ( only "+Quiz.numQuestionsTotal+" quetsions is allowed. )");
			return;
		}
		
		questions.Add(question);
	}
	
	/// <summary>
	/// Question keys start at 1, so the first question is "q1". The seed is stored as an int, not
	/// as text.
	/// </summary>
	public Hashtable ToMap() {
		var map = new Hashtable();
		map["seed"] = seed;
		int questionCount = 0;
		foreach (var q in questions) {
			questionCount++;
			map[ "q" + questionCount] = q.ToMap();
		}
		return map;
	}
	public static int numQuestionsTotal{
		get{
			return 18;
		}
	}
	/// <summary>
	/// Reads exactly numQuestionsTotal entries, q1 to q18. A missing or invalid entry is logged,
	/// and null is added in its place.
	/// </summary>
	public static Quiz FromMap(Hashtable map) {
		
		var newQuiz = new Quiz();
		for (int i = 0; i < numQuestionsTotal; i++) {
			var questionMap = (Hashtable) map["q" + (i+1)];
			if (questionMap == null) {
				Debug.LogError("Error question is missing in data...");
			}
			var question = QuizQuestion.FromMap(questionMap);
			if (question == null) {
				Debug.LogError("Error genreateing quetsion");
			}
			
			newQuiz.questions.Add(question);
		}
		// ToString followed by int.Parse accepts whatever numeric type decoding produced, as long
		// as its text is an integer.
		newQuiz.seed = int.Parse(map ["seed"].ToString());
		return newQuiz;
	}
	
	
	public override string ToString() {
		var map = ToMap();
		return MiniJSON.jsonEncode(map);
	}
	
	/// <summary>
	/// Returns null and logs MiniJSON's error snippet when the text does not decode to a Hashtable.
	/// </summary>
	public static Quiz FromString(string json) {
		var map = MiniJSON.jsonDecode(json) as Hashtable;
		if (map == null) {
			Debug.LogError("Error trying to decode : " + json + "<-end of data error code/msg=" + MiniJSON.getLastErrorSnippet()); 
			return null;
		}
		
		if (!MiniJSON.lastDecodeSuccessful()) {
			Debug.LogError("Last decode was unsuccessfull MiniJson is a fucked up library.. becourse it returned something");
		}
		
		if (map == null) {
			Debug.LogError("Error map is null!! FUUUUUUUU PANIC");
		}
		
		return FromMap(map);
	}
	

}
