/*
 * Shared base for level buttons. It finds three child buttons by name and keeps exactly one active
 * to show locked, unlocked or selected, reading its state back from which one is active. Start
 * routes the locked and unlocked buttons' release actions to callbacks that a menu can set later.
 */
using UnityEngine;

public abstract class LevelSelectorBase : MonoBehaviour
{
    public delegate void ActionCallback(LevelSelectorBase levelSelector);

    private Transform _myTransform;
    private GameObject _lockedButton;
    private GameObject _unlockedButton;
    private GameObject _selectedButton;

    protected ActionCallback lockedActionCallback;
    protected ActionCallback unlockedActionCallback;

    public abstract string GetLevelName();

    /// <summary>
    /// The transform and child buttons are looked up once and cached; the children LockedButton,
    /// UnlockedButton and SelectedButton must exist.
    /// </summary>
    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
                _myTransform = transform;
            return _myTransform;
        }
    }

    public GameObject LockedButton
    {
        get
        {
            if (_lockedButton == null)
                _lockedButton = MyTransform.FindChild("LockedButton").gameObject;
            return _lockedButton;
        }
    }

    public GameObject UnlockedButton
    {
        get
        {
            if (_unlockedButton == null)
                _unlockedButton = MyTransform.FindChild("UnlockedButton").gameObject;
            return _unlockedButton;
        }
    }

    public GameObject SelectedButton
    {
        get
        {
            if (_selectedButton == null)
                _selectedButton = MyTransform.FindChild("SelectedButton").gameObject;
            return _selectedButton;
        }
    }

    protected virtual void Start()
    {
        ForgeTwoStateButton ftsb = LockedButton.GetComponent<ForgeTwoStateButton>();
        // Release handlers forward to whatever callback is set at click time, so callbacks may be
        // set before or after Start.
        ftsb.releasedAction = new ForgeDelegateAction(LockedSelectionAction);

        ftsb = UnlockedButton.GetComponent<ForgeTwoStateButton>();
        ftsb.releasedAction = new ForgeDelegateAction(UnlockedSelectionAction);
    }

    /// <summary>
    /// Lock, Unlock and Select each leave exactly one of the three buttons active.
    /// </summary>
    public void Lock()
    {
        UnlockedButton.SetActive(false);
        SelectedButton.SetActive(false);
        LockedButton.SetActive(true);
    }

    public void Unlock()
    {
        UnlockedButton.SetActive(true);
        SelectedButton.SetActive(false);
        LockedButton.SetActive(false);
    }

    public void Select()
    {
        UnlockedButton.SetActive(false);
        SelectedButton.SetActive(true);
        LockedButton.SetActive(false);
    }

    public void Unselect()
    {
        Unlock();
    }

    public bool IsLocked()
    {
        return LockedButton.activeSelf; 
    }

    public bool IsSelected()
    {
        return SelectedButton.activeSelf;
    }

    /// <summary>
    /// Locked is checked before selected, and unlocked is the fallback.
    /// </summary>
    public GameObject GetActiveButton()
    {
        if(IsLocked())
        {
            return LockedButton;
        }
        else if(IsSelected())
        {
            return SelectedButton;
        }
        else
        {
            return UnlockedButton;
        }
    }

    public void SetLockedActionCallback(ActionCallback c)
    {
        lockedActionCallback = c;
    }

    public void SetUnlockedActionCallback(ActionCallback c)
    {
        unlockedActionCallback = c;
    }

    /// <summary>
    /// An unset callback makes the click do nothing.
    /// </summary>
    public void LockedSelectionAction()
    {
        if(lockedActionCallback != null)
        {
            lockedActionCallback(this);
        }
    }

    private void UnlockedSelectionAction()
    {
        if(unlockedActionCallback != null)
        {
            unlockedActionCallback(this);
        }
    }
}
