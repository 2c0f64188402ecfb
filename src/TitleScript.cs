/*
 * Title screen: sets a 60 fps target and plays the loading clip. A click or tap release opens the
 * main menu, and Escape on Android quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScript : MonoBehaviour
{
  void Start()
  {
    Application.targetFrameRate = 60;
    AudioMgr.audioMgr.PlayClipOneShot((int)AudioMgr.AudioClipId.CLIP_LOADING);
  }

  void Update()
  {
    if (Application.platform == RuntimePlatform.Android &&
        Input.GetKey(KeyCode.Escape))
    {
      Application.Quit();
      return;
    }

    if (Input.GetMouseButtonUp(0))
    {
      SceneManager.LoadScene("Main-Menu");
    }
  }
}
