/*
 * Runs the named Fungus Flowchart block when the player's foot enters this trigger and locks
 * player input. OnEndConversation restores input and disables the object. Update disables the
 * object whenever the stage reports that this is not a transition scene.
 */
using UnityEngine;
using Fungus;

public class FungusExecute : MonoBehaviour
{
    GameObject _stageManager;
    GameObject _player;
    [SerializeField]
    string _flowchartName;
    Flowchart _flowchart;

    void Start()
    {
        _player = GameObject.FindWithTag("Player");
        _stageManager = GameObject.FindWithTag("StageManager");

        // Uses the first Flowchart found in the loaded scene.
        _flowchart = GameObject.FindObjectOfType<Flowchart>();
    }

    void Update()
    {
        if(!_stageManager.GetComponent<Stage>().isTransitionScene)
        {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "PlayerFoot")
        {
            _flowchart.ExecuteBlock(_flowchartName);
            _player.GetComponent<Player>().keyable = false;
        }
    }

    public void OnEndConversation()
    {
        _player.GetComponent<Player>().keyable = true;
        gameObject.SetActive(false);
    }
}
