using UnityEngine;
using UnityEngine.UI;

public class TriviaManager : MonoBehaviour {

	[AlertIfNull]
	public UIController uiController;

	[AlertIfNull]
	public Text questionText, rewardText;

	//each with a child Text
	[AlertIfNull]
	public Button[] answerButtons;

	public TriviaQuestion question;

	//right answers in a row this session; each one raises the next reward
	public int streak;

	public void InitTrivia(){
		streak = 0;
		uiController.gameController.cloudServices.lambdaServices.GetTriviaQuestion (true);
	}

	public int Reward(){
		return MoreSparqsOptionGenerator.CreateSparqsOptionDictionary () ["trivia"].sparqAmount * (streak + 1);
	}

	public void LoadQuestion(TriviaQuestion q){
		question = q;
		LoadingPanelManager.instance.Hide ();
		gameObject.SetActive (true);
		questionText.text = q.question;
		rewardText.text = Reward ().ToString ("N0");
		for(int i = 0; i < answerButtons.Length; i++){
			int answer = i;
			answerButtons [i].gameObject.SetActive (i < q.answers.Length);
			if(i < q.answers.Length){
				answerButtons [i].GetComponentInChildren<Text> ().text = q.answers [i];
				answerButtons [i].onClick.RemoveAllListeners ();
				answerButtons [i].onClick.AddListener (() => { Answer (answer); });
			}
		}
	}

	//a right answer pays and asks for the next question; a wrong one ends the session
	public void Answer(int answer){
		bool right = answer == question.correctAnswer;
		gameObject.SetActive (false);
		uiController.gameController.cloudServices.lambdaServices.GetTriviaQuestion (right, question.id, right);
		if(right){
			uiController.modalPanelGenerator.ConfirmSparqReward ("Correct! " + Reward ().ToString ("N0") + " SPARQs earned! Next question...", Reward ());
			streak++;
		}
		else{
			uiController.modalPanelGenerator.GenericConfirm ("Wrong! The answer was: " + question.answers [question.correctAnswer] + "\nCome back in an hour for more trivia!");
		}
	}
}
