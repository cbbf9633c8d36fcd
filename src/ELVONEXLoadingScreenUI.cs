using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen of a scene (an always active object named "LoadingScreenUI" under the UI
/// root). FateToScene shows Content, fades FadeImage in and then loads the scene.
/// </summary>
public class ELVONEXLoadingScreenUI : MonoBehaviour
{
	public GameObject Content;
	public Image FadeImage;
	public float FadeTime = 0.5f;

	private string SceneToLoad;
	private float FadeTimer;

	private static ELVONEXLoadingScreenUI Instance;

	public static ELVONEXLoadingScreenUI Get()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
		if (Content)
			Content.SetActive(false);
	}

	void Start()
	{
		// A deferred ad (see ShowAdAfterMultiBattle) is shown once the next scene has started.
		if (ELVONEXPlatformController.Get())
			ELVONEXPlatformController.CheckShouldShowAd();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Fades to the loading screen and loads sceneName; withoutFade loads on the next frame.
	/// </summary>
	public void FateToScene(string sceneName, bool withoutFade)
	{
		if (IsFading())
			return;

		SceneToLoad = sceneName;
		FadeTimer = withoutFade ? FadeTime : 0.0f;
		transform.SetAsLastSibling();
		if (Content)
			Content.SetActive(true);
		SetFade(FadeTime > 0.0f ? FadeTimer / FadeTime : 1.0f);
	}

	public bool IsFading()
	{
		return SceneToLoad != null;
	}

	void Update()
	{
		if (SceneToLoad == null)
			return;

		FadeTimer += Time.unscaledDeltaTime;
		SetFade(FadeTime > 0.0f ? FadeTimer / FadeTime : 1.0f);
		if (FadeTimer >= FadeTime)
		{
			string sceneName = SceneToLoad;
			SceneToLoad = null;
			SceneManager.LoadScene(sceneName);
		}
	}

	private void SetFade(float alpha)
	{
		if (!FadeImage)
			return;
		Color color = FadeImage.color;
		color.a = Mathf.Clamp01(alpha);
		FadeImage.color = color;
	}
}
