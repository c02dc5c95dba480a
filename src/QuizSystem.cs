/*
 * A component that builds quizzes. inst is reassigned in Awake, Start and OnEnable, so Get returns
 * whichever instance last ran one of them.
 */
using UnityEngine;

public class QuizSystem : MonoBehaviour {
	
	static QuizSystem inst;
	
	public static QuizSystem Get() {
		return inst;
	}

	// Use this for initialization
	void Awake () {
		inst = this;
	}
	
	void Start() {
		inst = this;
	}
	
	void OnEnable() {
		inst = this;
	}
	
	public static Quiz GenerateRandomQuiz() {
		var newQuiz = new Quiz();
		// The int overload excludes the max, giving seeds from 0 to int.MaxValue - 1.
		newQuiz.seed = Random.Range(0, int.MaxValue);
		
		// AddQuestion drops any question past the 18-question cap.
		foreach (var questionData in TimeSoccerQuizData.instance.GetRandomQuestions()) {
			newQuiz.AddQuestion( 
				QuizQuestion.FromTimeQuizQuestion(questionData)
			);
		}
		
		return newQuiz;				
	}
	
	/// <summary>
	/// Returns an empty quiz with seed 0.
	/// </summary>
	public Quiz GenerateNewQuiz() {
		return new Quiz();
	}
}
