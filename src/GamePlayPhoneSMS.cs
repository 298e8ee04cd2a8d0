/*
 * Drives a phone panel that slides up to show a text-message thread with an NPC and lets the
 * player pick a reply. ShowPhoneInAnim either animates the panel in at once or, for a nonzero npc
 * id, first fetches the history, rebuilds the bubbles in container and then animates. SetupNPC and
 * SetupMe wait on state_isWaitingForSMSHistory so that live bubbles are added after the fetched
 * history. SetupAnswers fills up to five reply slots, and OnAnswerButton posts the chosen reply as
 * an outgoing bubble and passes its index to GamePlayScreen. HidePhoneOutAnim tweens the panel
 * away and clears the bubbles one second later.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Helpers;
using Assets.Scripts.GamePlay;
using Assets.Scripts.Api;
using System.Collections.Generic;

class GamePlayPhoneSMS : MonoBehaviour
{
    /// <summary>
    /// Scale and local position of the off-screen pose that the hide tween targets and CustomInit
    /// snaps to.
    /// </summary>
    private readonly Vector3 hiddenScale = new Vector3(0.5f, 0.5f, 0.5f);
    private readonly Vector3 hiddenLoc = new Vector3(0, -2000, 0);
    /// <summary>
    /// Singleton reference assigned in Awake; if several instances wake, the last one is kept.
    /// </summary>
    public static GamePlayPhoneSMS instance;

    /// <summary>
    /// Guards ShowPhoneInAnim and HidePhoneOutAnim so that repeated calls in the same state start
    /// no new tweens or requests.
    /// </summary>
    private bool hidden = true;
    /// <summary>
    /// The on-screen pose is captured only once, so a later CustomInit, made after the panel sits
    /// at hiddenLoc, does not record the hidden pose as the base.
    /// </summary>
    private bool wasBaseInit = false;
    private Vector3 baseLoc;
    private Vector3 baseScale;

    public ScrollRect scrollRect;
    public GameObject[] objAnswers;
    public GameObject[] objSeparators;
    public Text[] objAnswersText;
    public Text headerText;
    /// <summary>
    /// True while a history request is in flight; the SetupNPC and SetupMe coroutines block until
    /// it clears.
    /// </summary>
    private bool state_isWaitingForSMSHistory = false;

    private List<string> answerTexts = new List<string>();
    private List<int> answerTextsValue = new List<int>();

    public Transform container;
    public Transform containerAll;
    public GameObject incomingSMSView;
    public GameObject outcomingSMSView;

    /// <summary>
    /// Header for the player's bubble in OnAnswerButton, copied from state.npcHeaderText in
    /// SetupAnswers.
    /// </summary>
    private string tmp_el_name_alias;
    
    void Awake()
    {
       
        instance = this;
        this.EnableDisableObject(false);
        headerText.text = string.Empty;
        
        // Expects at least five entries in objAnswers and objSeparators; fewer would throw an
        // index error.
        for (int i = 0; i < 5; i++)
        {
            objAnswers[i].SetActive(false);
            objSeparators[i].SetActive(false);
        }
    }

    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;
            baseLoc = transform.localPosition;
            baseScale = transform.localScale;
        }
        // Snaps straight to the hidden pose with no tween, so the next show always starts from
        // there.
        transform.localPosition = new Vector3(hiddenLoc.x, hiddenLoc.y, hiddenLoc.z);
        transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, hiddenScale.z);
        hidden = true;
        this.EnableDisableObject(false);
    }
   
    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }
    private void _ShowPhoneInAnim()
    {
        // Only Y is tweened, over 1 s; the scale tween starts at 0.7 s and runs 0.5 s, so the
        // whole entry ends at 1.2 s.
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOLocalMoveY(baseLoc.y, 1, false));
        mySequence.Insert(0.7f, transform.DOScale(baseScale, 0.5f));

        gameObject.SetActive(true);
    }

    private void UpdatePhoneMessagesFromServer(ChapterSMSResponse.RootObject response)
    {
        // Old bubbles are removed before the response is rebuilt, so the thread is never shown
        // twice.
        ClearMessagesContainer();
        for (var i = 0; i < response.payload.items.Count; i++)
        {
            var iElement = response.payload.items[i];
            // "me" items become outgoing bubbles and "npc" items incoming ones; any other type is
            // skipped. Only texts[0] is shown, so an item with no texts would throw.
            if (iElement.type.Equals("me"))
            {
                GameObject smsViewObject = Instantiate(outcomingSMSView);
                SMSView view = smsViewObject.GetComponent<SMSView>();
                view.SetText(Utils.RemoveHTMLTagsFromText(iElement.texts[0].text));
                view.SetHeaderText(iElement.name);
                view.SetHeaderTextColor(Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
                smsViewObject.transform.SetParent(container);
                smsViewObject.transform.localScale = new Vector2(1f, 1f);
                smsViewObject.transform.localPosition = new Vector3(1f, 1f, 0);
            }
            if (iElement.type.Equals("npc"))
            {
                GameObject smsViewObject = Instantiate(incomingSMSView);
                SMSView view = smsViewObject.GetComponent<SMSView>();
                view.SetText(Utils.RemoveHTMLTagsFromText(iElement.texts[0].text));
                view.SetHeaderText(iElement.name);
                // Any gender other than exactly "male", null included, gets the female label
                // colour.
                if ("male".Equals(iElement.gender))
                {
                    view.SetHeaderTextColor(Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR);
                }
                else
                {
                    view.SetHeaderTextColor(Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR);
                }
                smsViewObject.transform.SetParent(container);
                smsViewObject.transform.localScale = new Vector2(1f, 1f);
                smsViewObject.transform.localPosition = new Vector3(1f, 1f, 0);
            }
        }
        // Scrolls to the bottom at 0.1 s, then forces a layout pass at 0.2 s after the new
        // children exist.
        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);

    }
    private void _ReadSMSHistory(int npc_id)
    {
        // Set before the request so that coroutines started meanwhile wait for the history.
        state_isWaitingForSMSHistory = true;
        CSRequestHelper csRequest = new CSRequestHelper();
        csRequest.Uri = RestApi.getAPI_chapterSMSList(npc_id);
        csRequest.Method = "GET";
        csRequest.Headers = GameManager.instance.getGameData().buildAuthDict();
        ClientServerManager.SendServerCall(
          csRequest
          , new UnityAction<string>((response) => {

              var smsHistory = JsonUtility.FromJson<ChapterSMSResponse.RootObject>(response);
              // On logout the phone is not shown, but hidden stays false, so later ShowPhoneInAnim
              // calls are ignored until HidePhoneOutAnim runs.
              if (GameManager.instance.Response_IsLoggedOut(smsHistory))
              {
                  state_isWaitingForSMSHistory = false;
                  return;
              }
              // Errors are reported, yet the response is still used to build the thread and the
              // phone is still shown.
              if (GameManager.instance.Response_HasErrors(smsHistory))
              {
                  GameManager.instance.Response_ShowErrors(nameof(RestApi.getAPI_chapterSMSList), smsHistory, true);
              }
              UpdatePhoneMessagesFromServer(smsHistory);
              state_isWaitingForSMSHistory = false;
              _ShowPhoneInAnim();
          }), true, false
      );
    }
    /// <summary>
    /// An npc_id of 0 shows the phone with whatever bubbles remain, without a server call.
    /// </summary>
    public void ShowPhoneInAnim(int npc_id)
    {
        if (hidden)
        {
            hidden = false;
            // Cancels the delayed clear from HidePhoneOutAnim, so reopening within one second does
            // not wipe the bubbles added afterwards.
            CancelInvoke("ClearMessagesContainer");
            if (npc_id == 0)
            {
                _ShowPhoneInAnim();

            }
            else
            {
                _ReadSMSHistory(npc_id);
            }
        }
    }
    public void ClearMessagesContainer()
    {
        foreach (Transform child in container)
        {
            Object.Destroy(child.gameObject);
        }
    }
    public void HidePhoneOutAnim()
    {
        if (!hidden)
        {
            hidden = true;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(transform.DOLocalMoveY(hiddenLoc.y, 1, false));
            // Move and scale both last 1 s, which matches the 1 s delay of the clear below.
            mySequence.Insert(0.0f, transform.DOScale(hiddenScale, 1f));
            Invoke("ClearMessagesContainer", 1f);
        }
    }

    public IEnumerator SetupNPC(GamePlayScreenState state)
    {
        // Waits for any pending history load so this bubble lands after it.
        yield return new WaitUntil(() => state_isWaitingForSMSHistory == false);
        
        GameObject view = Instantiate(incomingSMSView);
        SMSView smsView = view.GetComponent<SMSView>();
        smsView.SetText(state.text);
        smsView.SetHeaderText(state.npcHeaderText);
        if ("male".Equals(state.gender))
        {
            // The live path takes label colours from the theme, while the history path takes them
            // from Config.
            smsView.SetHeaderTextColor(Utils.Color(GameManager.instance.getGameData().GetTheme().gameplay_label_male_background_color));
        }
        else
        {
            smsView.SetHeaderTextColor(Utils.Color(GameManager.instance.getGameData().GetTheme().gameplay_label_female_background_color));
        }

        view.transform.SetParent(container);
        view.transform.localScale = new Vector2(1f, 1f);
        view.transform.localPosition = new Vector3(1f, 1f, 0);
        
        Invoke("EnableTapHelper", 1f);
        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
    }


    /// <summary>
    /// Forces an immediate layout of container; toggling enabled marks the group dirty so it is
    /// laid out again.
    /// </summary>
    private void ForceScrollBarToRecalc()
    {
        VerticalLayoutGroup vlg = container.GetComponent<VerticalLayoutGroup>();
        Canvas.ForceUpdateCanvases();
        vlg.CalculateLayoutInputHorizontal();
        vlg.CalculateLayoutInputVertical();
        vlg.SetLayoutHorizontal();
        vlg.SetLayoutVertical();
        vlg.enabled = false;
        vlg.enabled = true;
    }
    /// <summary>
    /// Same forced layout pass as ForceScrollBarToRecalc, applied to containerAll, the answer list.
    /// </summary>
    private void ForceScrollBarToRecalcContainerALL()
    {
        VerticalLayoutGroup vlg = containerAll.GetComponent<VerticalLayoutGroup>();
        Canvas.ForceUpdateCanvases();
        vlg.CalculateLayoutInputHorizontal();
        vlg.CalculateLayoutInputVertical();
        vlg.SetLayoutHorizontal();
        vlg.SetLayoutVertical();
        vlg.enabled = false;
        vlg.enabled = true;
    }

    public IEnumerator SetupMe(string headerText, string text)
    {
        yield return new WaitUntil(() => state_isWaitingForSMSHistory == false);
        GameObject view = Instantiate(outcomingSMSView);
        SMSView smsView = view.GetComponent<SMSView>();
        smsView.SetText(text);
        smsView.SetHeaderText(headerText);
        smsView.SetHeaderTextColor(Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
        
        view.transform.SetParent(container);
        view.transform.localScale = new Vector2(1f, 1f);
        view.transform.localPosition = new Vector3(1f, 1f, 0);

        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);

    }

    private void RecalcScrollbar()
    {
        // In a ScrollRect a vertical normalized position of 0 is the bottom, so the newest bubble
        // is in view.
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Ignored while the loading panel is active; n must be a valid index into answerTexts.
    /// </summary>
    public void OnAnswerButton(int n)
    {
        if (LoadingPanel.instance.IsLoading())
        {
            return;
        }
        ClearAnswers();

        TapAnimation.instance.EnableDisableObject(false);

        GameObject view = Instantiate(outcomingSMSView);
        SMSView smsView = view.GetComponent<SMSView>();
        smsView.SetText(answerTexts[n]);
        smsView.SetHeaderText(tmp_el_name_alias);
        smsView.SetHeaderTextColor(Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR);
        view.transform.SetParent(container);
        view.transform.localPosition = new Vector2(1f, 1f);
        view.transform.localScale = new Vector2(1f, 1f);
        
        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalc", 0.2f);
        // A second scroll after the 0.2 s layout pass puts the view at the real bottom once the
        // content has grown.
        Invoke("RecalcScrollbar", 0.25f);

        GamePlayScreen.instance.OnAnswerButton(n, true);
    }

    public void ClearAnswers()
    {
        for (int i = 0; i < 5; i++)
        {
            objAnswers[i].SetActive(false);
            objSeparators[i].SetActive(false);
        }
    }

    private void ToggleContainerAll()
    {
        containerAll.gameObject.SetActive(!containerAll.gameObject.activeSelf);
    }

    /// <summary>
    /// The lists are stored by reference from state; more than five answers would overrun the slot
    /// arrays.
    /// </summary>
    public void SetupAnswers(GamePlayScreenState state)
    {
        answerTexts = state.answerTexts;
        answerTextsValue = state.answerTextsValue;
        tmp_el_name_alias = state.npcHeaderText;
        
        int i = 0;
        while(i<answerTexts.Count)
        {
            objAnswers[i].SetActive(true);
            objSeparators[i].SetActive(true);
            objAnswersText[i].text = answerTexts[i];
            // Disabling and then enabling the Text returns it to its first state, but runs its
            // OnDisable and OnEnable so the new text is taken up.
            objAnswersText[i].gameObject.SetActive(!objAnswersText[i].gameObject.activeSelf);
            objAnswersText[i].gameObject.SetActive(!objAnswersText[i].gameObject.activeSelf);
            objAnswers[i].transform.localPosition = new Vector2(1f, 1f);
            objAnswers[i].transform.localScale = new Vector2(1f, 1f);
            LayoutRebuilder.MarkLayoutForRebuild(objAnswers[i].GetComponent<RectTransform>());
            i++;
        }
        // Continues from the answer count, so with 3 answers slots 3 and 4 are hidden.
        for (; i < 5; i++)
        {
            objAnswers[i].SetActive(false);
            objSeparators[i].SetActive(false);
        }
        // Rebuilds the answer list at once and then runs the same manual layout pass as
        // ForceScrollBarToRecalcContainerALL.
        LayoutRebuilder.ForceRebuildLayoutImmediate(containerAll.GetComponent<RectTransform>());

        VerticalLayoutGroup vlg = containerAll.GetComponent<VerticalLayoutGroup>();
        Canvas.ForceUpdateCanvases();
        vlg.CalculateLayoutInputHorizontal();
        vlg.CalculateLayoutInputVertical();
        vlg.SetLayoutHorizontal();
        vlg.SetLayoutVertical();
        vlg.enabled = false;
        vlg.enabled = true;
        // The tap hint appears 3 s after the answers are shown.
        Invoke("EnableTapHelper", 3f);
        Invoke("RecalcScrollbar", 0.1f);
        Invoke("ForceScrollBarToRecalcContainerALL", 0.2f);
    }

    private void EnableTapHelper()
    {
        TapAnimation.instance.EnableDisableObject(true);
    }

}
