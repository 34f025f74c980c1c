/*
 * Keeps a menu button's lock icon and its interactable flag in step through the Locked property.
 * The starting state comes from the button's inspector setting, and every click that gets through
 * plays the shared button sound.
 */
using DormeNix.Common.GameManager;
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonMainController : MonoBehaviour
{
    public Image LockIcon;
    public Button ButtonScript;

    private bool isLocked;
    public bool Locked
    {
        get { return this.isLocked; }
        set
        {
            this.isLocked = value;
            this.LockIcon.enabled = this.isLocked;
            this.ButtonScript.interactable = !this.isLocked;
        }
    }

    void Awake()
    {
        this.Locked = !this.ButtonScript.interactable;
    }

    // Use this for initialization
    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(() => GameManagerController<CubeJumper.Scripts.CubeJumperGameManager>.Instance.PlayButtonSound());
    }
}
