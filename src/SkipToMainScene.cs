using UnityEngine;
using UnityEngine.SceneManagement;

public class SkipToMainScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        SceneManager.LoadScene("main");
    }
}
