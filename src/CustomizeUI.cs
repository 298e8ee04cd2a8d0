/*
 * Recolors one UI component from the game's theme once game data loads. The inspector picks a
 * theme slot through cssClass and a target through componentType; UpdateColors reads the theme
 * from GameManager and maps the slot to the matching theme string. UpdateComponentColor then
 * parses that string, optionally overrides its alpha and assigns it to the chosen component. The
 * handler detaches on its first run, so later loads do not recolor unless UpdateColors is called
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizeUI : MonoBehaviour {

    [SerializeField]
    private UICssClass cssClass;
    [SerializeField]
    private ComponentType componentType;
    [SerializeField]
    private bool hasAlpha = false;
    [SerializeField]
    private float alpha;

    /// <summary>
    /// Cached by UpdateColors and returned by GetTheme; null until the first call.
    /// </summary>
    ConfigBig.Theme theme;

    /// <summary>
    /// Logs the full hierarchy path on Awake, such as "/UICanvas/Panel/Button", to locate the
    /// object carrying this component.
    /// </summary>
    public bool islog = false;

    private void Awake()
    {
        if(islog)
            Debug.Log("Object Name" + GetGameObjectPath(this.gameObject));

        // Subscribed in Awake so an object that is inactive still gets its color.
        ActionEvents.OnLoadGameData += OnLoadGameData;
    }

    private void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
    }

    private void OnLoadGameData()
    {
        UpdateColors();
    }

    public ConfigBig.Theme GetTheme()
    {
        return theme;
    }

    public void UpdateColors()
    {
        // Detaching first makes the call one-shot for the event, even when the theme is missing
        // and the method returns early.
        ActionEvents.OnLoadGameData -= OnLoadGameData;

        theme = GameManager.instance.getGameData().GetTheme();
        // With no theme the color stays as set in the scene.
        if (theme == null)
        {
            Debug.LogError("payload.game.ui.theme is null in BigConfig JSON!!!");
            return;
        }

        // Each case passes the theme field named like its enum value.
        switch (cssClass)
        {
            case UICssClass.right_menu_text_color:
                UpdateComponentColor(theme.right_menu_text_color);
                break;
            case UICssClass.right_menu_background_color:
                UpdateComponentColor(theme.right_menu_background_color);
                break;
            case UICssClass.right_menu_icon_color:
                UpdateComponentColor(theme.right_menu_icon_color);
                break;
            case UICssClass.left_menu_text_color:
                UpdateComponentColor(theme.left_menu_text_color);
                break;
            case UICssClass.chapter_list_button_background_color:
                UpdateComponentColor(theme.chapter_list_button_background_color);
                break;
            case UICssClass.chapter_list_button_text_color:
                UpdateComponentColor(theme.chapter_list_button_text_color);
                break;
            case UICssClass.chapter_title_screen_no_text_color:
                UpdateComponentColor(theme.chapter_title_screen_no_text_color);
                break;
            case UICssClass.chapter_title_screen_description_text_color:
                UpdateComponentColor(theme.chapter_title_screen_description_text_color);
                break;
            case UICssClass.gameplay_answers_choice_background_color:
                UpdateComponentColor(theme.gameplay_answers_choice_background_color);
                break;
            case UICssClass.gameplay_answers_choice_text_color:
                UpdateComponentColor(theme.gameplay_answers_choice_text_color);
                break;
            case UICssClass.popup_dialog_background_color:
                UpdateComponentColor(theme.popup_dialog_background_color);
                break;
            case UICssClass.popup_dialog_text_color:
                UpdateComponentColor(theme.popup_dialog_text_color);
                break;
            case UICssClass.popup_dialog_button_background_color:
                UpdateComponentColor(theme.popup_dialog_button_background_color);
                break;
            case UICssClass.popup_dialog_button_text_color:
                UpdateComponentColor(theme.popup_dialog_button_text_color);
                break;
            case UICssClass.bank_button_text_color:
                UpdateComponentColor(theme.bank_button_text_color);
                break;
            case UICssClass.bank_button_background:
                UpdateComponentColor(theme.bank_button_background);
                break;
            case UICssClass.bank_ribbon_background_color:
                UpdateComponentColor(theme.bank_ribbon_background_color);
                break;
            case UICssClass.bank_ribbon_text_color:
                UpdateComponentColor(theme.bank_ribbon_text_color);
                break;
            case UICssClass.bank_top_image_pa_text_color:
                UpdateComponentColor(theme.bank_top_image_pa_text_color);
                break;
            case UICssClass.bank_bottom_pa_background:
                UpdateComponentColor(theme.bank_bottom_pa_background);
                break;
            case UICssClass.bank_bottom_pa_text_color:
                UpdateComponentColor(theme.bank_bottom_pa_text_color);
                break;
            case UICssClass.free_pa_button_text_color:
                UpdateComponentColor(theme.free_pa_button_text_color);
                break;
            case UICssClass.free_pa_button_background_color:
                UpdateComponentColor(theme.free_pa_button_background_color);
                break;
            case UICssClass.free_pa_background_color:
                UpdateComponentColor(theme.free_pa_background_color);
                break;
            case UICssClass.gameplay_label_male_background_color:
                UpdateComponentColor(theme.gameplay_label_male_background_color);
                break;
            case UICssClass.gameplay_label_female_background_color:
                UpdateComponentColor(theme.gameplay_label_female_background_color);
                break;
            case UICssClass.left_menu_energy_daily_background_color:
                UpdateComponentColor(theme.left_menu_energy_daily_background_color);
                break;
            case UICssClass.left_menu_energy_daily_text_color:
                UpdateComponentColor(theme.left_menu_energy_daily_text_color);
                break;
            case UICssClass.left_menu_energy_premium_background_color:
                UpdateComponentColor(theme.left_menu_energy_premium_background_color);
                break;
            case UICssClass.left_menu_energy_premium_text_color:
                UpdateComponentColor(theme.left_menu_energy_premium_text_color);
                break;
            case UICssClass.gameplay_icon_color:
                UpdateComponentColor(theme.gameplay_icon_color);
                break;
            case UICssClass.homepage_button_play_text_color:
                UpdateComponentColor(theme.homepage_button_play_text_color);
                break;
            case UICssClass.homepage_button_play_background_color:
                UpdateComponentColor(theme.homepage_button_play_background_color);
                break;
            case UICssClass.homepage_button_connect_text_color:
                UpdateComponentColor(theme.homepage_button_connect_text_color);
                break;
            case UICssClass.homepage_button_connect_background_color:
                UpdateComponentColor(theme.homepage_button_connect_background_color);
                break;
            case UICssClass.left_menu_bank_text_color:
                UpdateComponentColor(theme.left_menu_bank_text_color);
                break;
        }
    }

    /// <summary>
    /// Walks up the parents, prepending each name: Button under Panel under UICanvas gives
    /// "/UICanvas/Panel/Button".
    /// </summary>
    private string GetGameObjectPath(GameObject obj)
    {
        string path = "/" + obj.name;
        while (obj.transform.parent != null)
        {
            obj = obj.transform.parent.gameObject;
            path = "/" + obj.name + path;
        }
        return path;
    }

    private void UpdateComponentColor(string colorStr)
    {
        // A missing or empty theme value keeps the current color.
        if (string.IsNullOrEmpty(colorStr))
        {
            return;
        }
        // Format handling belongs to Utils.Color; any alpha it yields survives unless hasAlpha is
        // set.
        Color newColor = Utils.Color(colorStr);
        if (hasAlpha)
        {
            newColor.a = alpha;
        }

        // The target is fetched with GetComponent on each call; only the four listed types are
        // handled.
        switch (componentType)
        {
            case ComponentType.Image:
                this.GetComponent<Image>().color = newColor;
                break;
            case ComponentType.Text:
                this.GetComponent<Text>().color = newColor;
                break;
            case ComponentType.RawImage:
                this.GetComponent<RawImage>().color = newColor;
                break;
            case ComponentType.SpriteRenderer:
                this.GetComponent<SpriteRenderer>().color = newColor;
                break;
        }
    }
}
