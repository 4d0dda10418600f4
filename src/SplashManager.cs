/*
 * Fills a progress image from empty to full over duration seconds, then loads the Login scene. The
 * refresh button reloads the active scene, which restarts the fill from zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour
{
    public float duration = 5f;
    public Image fillImage;
    public Button btnRefresh;
    public string number;

    void Start()
    {
        btnRefresh.onClick.AddListener(btnRefreshClicked);

        StartCoroutine(FillImageOverTimeCoroutine());
        // The integer overload of Random.Range excludes its maximum, so number ranges from "1" to
        // "99".
        number = Random.Range(1, 100).ToString();
    }

    void btnRefreshClicked()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    IEnumerator FillImageOverTimeCoroutine()
    {
        float startTime = Time.time;
        float endTime = startTime + duration;

        while (Time.time < endTime)
        {
            float elapsedTime = Time.time - startTime;
            // For example, with duration 5 and 2.5 seconds elapsed, the fill amount is 0.5.
            float normalizedValue = elapsedTime / duration;

            fillImage.fillAmount = normalizedValue;
            yield return null; // Wait for the next frame before updating again
        }

        // The loop stops before elapsed time reaches duration, so the image is set completely full
        // here before the scene changes.
        fillImage.fillAmount = 1f;

        // For example, you can load the next scene using SceneManager.LoadScene().
        SceneManager.LoadScene("Login");
    }

}
