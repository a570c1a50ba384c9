//What the getTriviaQuestion function sends: {"id":"q7","question":"...","answers":["...","..."],"correctAnswer":1}
public class TriviaQuestion {
	public string id;
	public string question;
	public string[] answers;
	public int correctAnswer;
}
