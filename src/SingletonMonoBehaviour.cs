/*
 * Gives each MonoBehaviour subclass T one shared instance: Instance finds it lazily in the scene,
 * and Awake registers the first copy and destroys any later duplicate.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{

    //インスタンス
    private static T instance;
    

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                System.Type t = typeof(T);

                instance = (T)FindObjectOfType(t);
                if (instance == null)
                {
                    // When no object of type T exists, this logs an error and returns null.
                    Debug.LogError(t + " をアタッチしているGameObjectはありません");
                }
            }

            return instance;
        }
    }

     virtual protected void Awake()
     {
        CheckInstance();
     }

    protected bool CheckInstance()
    {
        if (instance == null)
        {
            instance = this as T;
            return true;
        }
        else if (Instance == this)
        {
            return true;
        }
        // Destroy(this) removes only this component, not its GameObject.
        UnityEngine.Object.Destroy(this);
        return false;
    }
}
