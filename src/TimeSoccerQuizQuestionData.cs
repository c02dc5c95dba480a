/// <summary>
/// One question of the question file. Both range ends 0: a four-option question (options holds
/// the right answer); else a year question whose right answer is a year inside the range.
/// </summary>
[System.Serializable]
public class TimeSoccerQuizQuestionData {

	[System.Serializable]
	public class Category {
		public string category;
		public string subcategory;
	}

	public string hint;
	public string rightAnswer;
	public int randomRangeBegin;
	public int randomRangeEnd;
	public string[] options;
	public Category category;
}
