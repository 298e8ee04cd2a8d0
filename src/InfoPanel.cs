/*
 * A debug overlay that collects error and exception text in dev mode. When Config.IS_DEV_MODE is
 * false, both message methods do nothing and the panel stays hidden.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Assets.Scripts.Api;

public class InfoPanel : MonoBehaviour
{
    public static InfoPanel instance;

	public Text text;

    void Awake ()
    {
        instance = this;

        EnableDisableObject (false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive (value);
    }

    public void ShowErrorMessage (string s)
    {

        if (Config.IS_DEV_MODE)
        {
            EnableDisableObject(true);

            // Messages are appended, never cleared here, so the text builds up over the session.
            this.text.text += s + "\n";

            Debug.Log(s);
        }
    }

    public void ShowExceptionMessage (System.Exception e)
    {

        if (Config.IS_DEV_MODE)
        {
            EnableDisableObject(true);

            if (e == null)
            {
                // A null exception adds a "NULL" line instead of a message and stack trace.
                text.text +=  " NULL \n";
                Debug.Log(e);
            }
            else
            {
                if (e != null)
                {
                    // Adds the message with its source on one line and the stack trace on the
                    // next.
                    text.text += e.Message + " (" + e.Source + ")\n";
                    text.text += e.StackTrace + "\n";


                    Debug.Log(e);
                }
                else
                {
                    text.text += e.Message;
                }
            }

            Debug.Log(e);
        }
    }
}
