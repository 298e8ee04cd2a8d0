/*
 * Fills one reward row's two labels with a name and the reward amount as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarRewardView : MonoBehaviour
{
    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtReward;

    public void Init(string name, int reward)
    {
        txtName.text = name;
        txtReward.text = reward.ToString();
    }
}
