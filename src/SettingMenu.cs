/*
 * Toggles a menu between its Open and Close animations and tracks which one played last. Opening
 * also activates the object. Closing only plays Close from time 0 and leaves the object active.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingMenu : MonoBehaviour
{

    private bool _isOpen;

    void Start()
    {
          
    }


    private void Open()
    {
        this._isOpen = true;
        this.gameObject.SetActive(true);
        this.GetComponent<Animator>().Play("Open", 0, 0);
    }

    private void Close() {
        this._isOpen = false;
        this.GetComponent<Animator>().Play("Close", 0, 0);
    }

    public void Toggle()
    {
        if (this._isOpen)
        {
            this.Close();
        }
        else
        {
            this.Open();
        }

    }

}
