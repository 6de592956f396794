/*
 * Destroys its GameObject whenever its FadeCompleted method is invoked.
 */
using UnityEngine;

public class DestroyOnFadeCompletion : MonoBehaviour {

    void FadeCompleted()
    {
        Destroy (gameObject);
    }
}
