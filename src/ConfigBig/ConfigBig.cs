/*
 * Object tree for the game's large configuration reply. RootObject adds a Payload to
 * BaseRootObject, and Payload splits into game, ui, mediation and links. Game holds app info, ux
 * settings (feature switches, energy, chapter rules, languages), store entries, sounds and SDK
 * settings, while Ui2 holds a Theme of color strings. Mediation pairs a Setup, which gives each ad
 * format an ordered network list per platform plus a fallback, with Networks, which holds each
 * network's ids and per-format placements. Each node is a plain [Serializable] class with public
 * fields, so each field name stands for the key of the same name.
 */
using System;
using System.Collections.Generic;

namespace ConfigBig
{
    /// <summary>
    /// Groups the play and completed settings for the history entry of Plugins.
    /// </summary>
    [Serializable]
    public class History3
    {
        public Play play;
        public Completed completed;
    }
    
    /// <summary>
    /// Switch and price for the username option; it sits under Replay, not directly under Plugins.
    /// </summary>
    [Serializable]
    public class Username
    {
        public bool enable;
        public int price;
    }

    /// <summary>
    /// Switch and integer price for replaying, with the username option nested inside.
    /// </summary>
    [Serializable]
    public class Replay
    {
        public bool enable;
        public int price;
        public Username username;
    }

    [Serializable]
    public class Amount2
    {
        public int answer;
    }

    /// <summary>
    /// Switch for the experience feature plus an amount object whose only field is answer.
    /// </summary>
    [Serializable]
    public class Experience
    {
        public bool enable;
        public Amount2 amount;
    }

    [Serializable]
    public class Dressing
    {
        public bool enable;
    }

    /// <summary>
    /// Game feature switches read under ux.plugins, one field per feature. This is not the same as
    /// Plugins2, which holds ad and service SDK settings under game.plugins.
    /// </summary>
    [Serializable]
    public class Plugins
    {
        public Bank bank;
        public Lottery lottery;
        public Rewards rewards;
        public Collect collect;
        public Dressing dressing;
        public Ranking ranking;
        public Profil profil;
        public Notification notification;
        public Share share;
        public Dollars dollars;
        public Game4 game;
        public Npc2 npc;
        public Guest guest;
        public Gatcha gatcha;
        public Chapter3 chapter;
        public History3 history;
        public Replay replay;
        public Experience experience;
    }

    /// <summary>
    /// start and daily are plain integers; nothing here bounds them, so zero or negative values
    /// pass through as read.
    /// </summary>
    [Serializable]
    public class Energy3
    {
        public int start;
        public int daily;
    }

    [Serializable]
    public class Player
    {
        public Energy3 energy;
    }

    [Serializable]
    public class Animation
    {
        public bool smooth;
    }

    [Serializable]
    public class Mode
    {
        public string type;
    }

    /// <summary>
    /// The dialog mode is a free string under mode.type; no set of allowed values is fixed here.
    /// </summary>
    [Serializable]
    public class Dialog
    {
        public Mode mode;
    }
    
    /// <summary>
    /// Integer costs for chapter actions (restart, teleport, move, answer, history), read under
    /// ux.chapter.price.
    /// </summary>
    [Serializable]
    public class Price
    {
        public int restart;
        public int teleport;
        public int move;
        public int answer;
        public int history;
    }

    [Serializable]
    public class Auto
    {
        public bool enable;
    }

    /// <summary>
    /// Move has its own switch and a nested auto object with a separate switch.
    /// </summary>
    [Serializable]
    public class Move
    {
        public bool enable;
        public Auto auto;
    }

    [Serializable]
    public class Restart
    {
        public bool delete;
    }

    /// <summary>
    /// An id and name pair; Chapter4 keeps a list of these as groups.
    /// </summary>
    [Serializable]
    public class Group
    {
        public int id;
        public string name;
    }
    [Serializable]
    public class Chapter4
    {
        public Price price;
        public Move move;
        public Restart restart;
        public List<Group> groups;
    }

    [Serializable]
    public class Default2
    {
        public string name;
    }

    /// <summary>
    /// The @ prefix lets the C# keyword default serve as the field name, so it binds to a key
    /// literally named default.
    /// </summary>
    [Serializable]
    public class Avatar
    {
        public Default2 @default;
    }

    /// <summary>
    /// One selectable language, given as code, shorty and country strings.
    /// </summary>
    [Serializable]
    public class Available
    {
        public string code;
        public string shorty;
        public string country;
    }

    [Serializable]
    public class Languages
    {
        public List<string> items;
        public List<Available> availables;
        public string @default;
    }

    /// <summary>
    /// Gameplay settings under game.ux: feature switches, player energy, animation, dialog mode,
    /// chapter rules, avatar default and languages.
    /// </summary>
    [Serializable]
    public class Ux
    {
        public Plugins plugins;
        public Player player;
        public Animation animation;
        public Dialog dialog;
        public Chapter4 chapter;
        public Avatar avatar;
        public Languages languages;
    }

    /// <summary>
    /// Wraps the Theme so the color set is read from payload.ui.theme.
    /// </summary>
    [Serializable]
    public class Ui2
    {
        public Theme theme;
    }
    
    [Serializable]
    public class Android2
    {
        public string url;
        public string id;
        public bool published;
    }

    [Serializable]
    public class Ios3
    {
        public string url;
        public string id;
        public bool published;
    }

    /// <summary>
    /// Both platforms share the shape url, id and published, but each uses its own type, Android2
    /// and Ios3.
    /// </summary>
    [Serializable]
    public class Store
    {
        public Android2 android;
        public Ios3 ios;
    }

    [Serializable]
    public class App
    {
        public bool cachable;
        public Store store;
    }
    
    [Serializable]
    public class Analytics
    {
        public string tax;
        public string trackId;
    }

    [Serializable]
    public class EventToken
    {
        public string purchase;
    }

    /// <summary>
    /// App and track tokens plus an event token for purchases, read under game.plugins.adjust.
    /// </summary>
    [Serializable]
    public class Adjust
    {
        public string appToken;
        public string trackToken;
        public EventToken eventToken;
    }
    
    /// <summary>
    /// Admob display options; bgColor is kept as a raw string.
    /// </summary>
    [Serializable]
    public class Options2
    {
        public bool overlap;
        public bool offsetTopBar;
        public string bgColor;
    }

    [Serializable]
    public class Ios4
    {
        public string adId;
        public bool enable;
    }

    [Serializable]
    public class Android3
    {
        public string adId;
        public bool enable;
    }

    /// <summary>
    /// Per-platform ad id and switch, plus a shared autoShow and enable. The shared enable and each
    /// platform's enable are separate fields.
    /// </summary>
    [Serializable]
    public class Interstitials
    {
        public Ios4 ios;
        public Android3 android;
        public bool autoShow;
        public bool enable;
    }

    [Serializable]
    public class Ios5
    {
        public string adId;
        public bool enable;
    }

    [Serializable]
    public class Android4
    {
        public string adId;
        public bool enable;
    }

    /// <summary>
    /// Same idea as Interstitials, but with an extra top-level adId beside the per-platform ones.
    /// </summary>
    [Serializable]
    public class Videos
    {
        public string adId;
        public bool autoShow;
        public bool enable;
        public Ios5 ios;
        public Android4 android;
    }

    [Serializable]
    public class Top
    {
        public string adId;
    }

    [Serializable]
    public class Bottom
    {
        public string adId;
    }

    /// <summary>
    /// Banner ids by position: iOS uses Top and Bottom, Android uses Top2 and Bottom2, all with the
    /// same single adId field.
    /// </summary>
    [Serializable]
    public class Ios6
    {
        public Top top;
        public Bottom bottom;
    }

    [Serializable]
    public class Top2
    {
        public string adId;
    }

    [Serializable]
    public class Bottom2
    {
        public string adId;
    }

    [Serializable]
    public class Android5
    {
        public Top2 top;
        public Bottom2 bottom;
    }

    [Serializable]
    public class Applications
    {
        public string android;
        public string ios;
    }

    [Serializable]
    public class Banners
    {
        public Ios6 ios;
        public Android5 android;
        public bool enable;
    }

    /// <summary>
    /// One flag per screen, under admob.pages.interstitials. This is a different type from
    /// Interstitials, which holds ad ids.
    /// </summary>
    [Serializable]
    public class Interstitials2
    {
        public bool chest;
        public bool share;
        public bool collection;
        public bool bank;
        public bool chapters;
        public bool backups;
        public bool game;
    }

    [Serializable]
    public class Pages
    {
        public Interstitials2 interstitials;
    }

    /// <summary>
    /// Ad settings under game.plugins.admob: display options, app ids, native, interstitial, video
    /// and banner units, and per-page interstitial flags.
    /// </summary>
    [Serializable]
    public class Admob
    {
        public Options2 options;
        public Applications applications;
        public Native native;
        public Interstitials interstitials;
        public Videos videos;
        public Banners banners;
        public Pages pages;
    }
    
    #region mediation
    /// <summary>
    /// Placement id for rewarded video on Vungle's iOS entry; Android uses RewardVideo2, which has
    /// the same shape.
    /// </summary>
    [Serializable]
    public class RewardVideo
    {
        public string placementId;
    }

    /// <summary>
    /// Native ad ids per platform, referenced by Admob.native.
    /// </summary>
    [Serializable]
    public class Native
    {
        public Ios16 ios;
        public Android15 android;
    }
    
    [Serializable]
    public class Ios16
    {
        public string adId;
    }

    [Serializable]
    public class Android15
    {
        public string adId;
    }

    #endregion

    #region Vungle
    [Serializable]
    public class Interstitial2
    {
        public string placementId;
    }

    /// <summary>
    /// Vungle iOS placements: reward video and interstitial, each a placement id string.
    /// </summary>
    [Serializable]
    public class Ios7
    {
        public RewardVideo rewardVideo;
        public Interstitial2 interstitial;
    }

    [Serializable]
    public class RewardVideo2
    {
        public string placementId;
    }

    [Serializable]
    public class Interstitial3
    {
        public string placementId;
    }

    [Serializable]
    public class Android6
    {
        public RewardVideo2 rewardVideo;
        public Interstitial3 interstitial;
    }

    /// <summary>
    /// Per-platform Vungle placements under game.plugins.vungle; the mediation tree keeps a
    /// separate VungleNetworks with app ids.
    /// </summary>
    [Serializable]
    public class Vungle
    {
        public Ios7 ios;
        public Android6 android;
    }

    #endregion

    #region Unityads
    /// <summary>
    /// Unity Ads ids per platform as strings: reward video, video and game id.
    /// </summary>
    [Serializable]
    public class Ios8
    {
        public string rewardVideo;
        public string video;
        public string gameId;
    }

    [Serializable]
    public class Android7
    {
        public string rewardVideo;
        public string video;
        public string gameId;
    }

    [Serializable]
    public class Unityads
    {
        public Ios8 ios;
        public Android7 android;
    }

    #endregion

    #region Adcolony
    /// <summary>
    /// For Adcolony, iOS has a video slot where Android has interstitial, so the two platforms
    /// cannot share one type.
    /// </summary>
    [Serializable]
    public class Ios9
    {
        public string rewardVideo;
        public string video;
        public string gameId;
    }

    [Serializable]
    public class Android8
    {
        public string rewardVideo;
        public string interstitial;
        public string gameId;
    }

    /// <summary>
    /// email and key strings attached to the Adcolony entry.
    /// </summary>
    [Serializable]
    public class License
    {
        public string email;
        public string key;
    }

    [Serializable]
    public class Adcolony
    {
        public Ios9 ios;
        public Android8 android;
        public License license;
    }
    
    #endregion

    #region Chartboost
    [Serializable]
    public class Ios10
    {
        public string appId;
        public string appSignature;
    }

    [Serializable]
    public class Android9
    {
        public string appId;
        public string appSignature;
    }

    /// <summary>
    /// Chartboost app id and signature per platform.
    /// </summary>
    [Serializable]
    public class Chartboost
    {
        public Ios10 ios;
        public Android9 android;
    }

    #endregion
    #region Facebookads
    [Serializable]
    public class Ios11
    {
        public string banner;
        public string interstitial;
        public string nativeAd;
    }

    [Serializable]
    public class Android10
    {
        public string banner;
        public string interstitial;
        public string nativeAd;
    }

    [Serializable]
    public class Web2
    {
        public string banner;
        public string interstitial;
        public string nativeAd;
    }

    /// <summary>
    /// Facebook ad ids per placement; a web entry sits beside the two mobile ones.
    /// </summary>
    [Serializable]
    public class Facebookads
    {
        public Ios11 ios;
        public Android10 android;
        public Web2 web;
    }

    #endregion
    
    #region PushNotification
    [Serializable]
    public class Ios12
    {
        public bool alert;
        public bool badge;
        public bool sound;
        public bool clearBadge;
    }

    /// <summary>
    /// Android push settings: sender id, icon and icon color strings, plus sound, vibrate and clear
    /// flags.
    /// </summary>
    [Serializable]
    public class Android11
    {
        public string senderID;
        public string iconColor;
        public string icon;
        public bool sound;
        public bool vibrate;
        public bool clearNotifications;
    }

    /// <summary>
    /// windows is a single string, while iOS and Android are objects.
    /// </summary>
    [Serializable]
    public class PushNotifications
    {
        public Ios12 ios;
        public string windows;
        public Android11 android;
    }

    #endregion

    #region Analytics

    [Serializable]
    public class Ios13
    {
        public bool purchase;
    }

    [Serializable]
    public class Android12
    {
        public bool purchase;
    }

    [Serializable]
    public class Track
    {
        public Ios13 ios;
        public Android12 android;
    }

    /// <summary>
    /// track nests per-platform purchase flags; the other fields are strings.
    /// </summary>
    [Serializable]
    public class Fb
    {
        public string id;
        public string url;
        public string trackId;
        public Track track;
        public string name;
    }

    /// <summary>
    /// hashtags is one string, not a list.
    /// </summary>
    [Serializable]
    public class Twitter2
    {
        public string id;
        public string hashtags;
        public string url;
    }

    [Serializable]
    public class SocialApps
    {
        public Fb fb;
        public Twitter2 twitter;
    }

    #endregion

    #region InAppPurchase

    [Serializable]
    public class Android13
    {
        public string billingKey;
        public bool enable;
    }

    [Serializable]
    public class Ios14
    {
        public bool enable;
    }

    /// <summary>
    /// Android carries a billing key beside its switch; iOS has only the switch.
    /// </summary>
    [Serializable]
    public class InAppPurchase
    {
        public Android13 android;
        public Ios14 ios;
    }

    #endregion
    /// <summary>
    /// Push service settings: a switch plus subdomain, app id, api key and Safari web id strings.
    /// </summary>
    [Serializable]
    public class OneSignal
    {
        public bool enable;
        public string subdomain;
        public string appId;
        public string apiKey;
        public string safariWebId;
    }
    
    #region Gamecenter

    [Serializable]
    public class Ios15
    {
        public bool enable;
    }

    [Serializable]
    public class Android14
    {
        public bool enable;
    }

    [Serializable]
    public class Service
    {
        public string id;
    }

    /// <summary>
    /// Per-platform switches plus a service id string.
    /// </summary>
    [Serializable]
    public class Gamecenter
    {
        public Ios15 ios;
        public Android14 android;
        public Service service;
    }

    #endregion

    /// <summary>
    /// Eight SDK entries read under game.plugins.
    /// </summary>
    [Serializable]
    public class Plugins2
    {
        public Adjust adjust;
        public Admob admob;
        public Vungle vungle;
        public Unityads unityads;
        public Adcolony adcolony;
        public Chartboost chartboost;
        public Facebookads facebookads;
        public OneSignal oneSignal;
    }

    [Serializable]
    public class Author
    {
        public string email;
        public string name;
        public string url;
    }


    [Serializable]
    public class Musics
    {
        public string game;
        public string theme;
    }

    [Serializable]
    public class Fxs
    {
        public string click;
        public string success;
    }

    /// <summary>
    /// Sound names as strings: musics for game and theme, fxs for click and success.
    /// </summary>
    [Serializable]
    public class Sounds
    {
        public Musics musics;
        public Fxs fxs;
    }
    
    #region nouveau

    /// <summary>
    /// Age rating entry: integer id and age, plus name, description and image strings.
    /// </summary>
    [Serializable]
    public class Pegi
    {
        public int id;
        public string name;
        public string description;
        public int age;
        public string image;
    }

    /// <summary>
    /// version, updateRequired and updateForce are all strings, not numbers or bools, so comparing
    /// them directly is a text comparison.
    /// </summary>
    [Serializable]
    public class Game
    {
        public string version;
        public string updateRequired;
        public string name;
        public string appCacheVersion;
        public string appname;
        public string status;
        public Ux ux;
        public App app;
        public Plugins2 plugins;
        public Sounds sounds;
        public string updateForce;
    }

    /// <summary>
    /// Colors named by screen and element, each kept as a raw string. Because binding is by name,
    /// each field must match its key exactly, underscores included.
    /// </summary>
    [Serializable]
    public class Theme
    {
        public string right_menu_text_color;
        public string right_menu_background_color;
        public string right_menu_icon_color;
        public string left_menu_text_color;
        public string chapter_list_button_background_color;
        public string chapter_list_button_text_color;
        public string chapter_title_screen_no_text_color;
        public string chapter_title_screen_description_text_color;
        public string gameplay_answers_choice_background_color;
        public string gameplay_answers_choice_text_color;
        public string popup_dialog_background_color;
        public string popup_dialog_text_color;
        public string popup_dialog_button_background_color;
        public string popup_dialog_button_text_color;
        public string bank_button_text_color;
        public string bank_button_background;
        public string bank_ribbon_background_color;
        public string bank_ribbon_text_color;
        public string bank_top_image_pa_text_color;
        public string bank_bottom_pa_background;
        public string bank_bottom_pa_text_color;
        public string free_pa_button_text_color;
        public string free_pa_button_background_color;
        public string free_pa_background_color;
        public string gameplay_label_male_background_color;
        public string gameplay_label_female_background_color;
        public string left_menu_energy_daily_background_color;
        public string left_menu_energy_daily_text_color;
        public string left_menu_energy_premium_background_color;
        public string left_menu_energy_premium_text_color;
        public string gameplay_icon_color;
        public string homepage_button_play_text_color;
        public string homepage_button_play_background_color;
        public string homepage_button_connect_text_color;
        public string homepage_button_connect_background_color;
        public string left_menu_bank_text_color;
    }
    
    #endregion
    
    #region Ordering

    /// <summary>
    /// Ordered network names per platform; the list keeps the order given in the data.
    /// </summary>
    [Serializable]
    public class Order
    {
        public List<string> ios;
        public List<string> android;
    }

    [Serializable]
    public class Fallback
    {
        public string ios;
        public string android;
    }

    /// <summary>
    /// The Fallback field is named failback, so that is the key it binds to; it gives one network
    /// name per platform.
    /// </summary>
    [Serializable]
    public class AdOrdering
    {
        public Order order;
        public Fallback failback;
    }

    #endregion

    #region Common placement structure

    /// <summary>
    /// Shared per-platform string pairs. AppId declares ios before android, which makes no
    /// difference to name-based binding.
    /// </summary>
    [Serializable]
    public class PlacementId
    {
        public string android;
        public string ios;
    }

    [Serializable]
    public class GameId
    {
        public string android;
        public string ios;
    }
    
    [Serializable]
    public class AppId
    {
        public string ios;
        public string android;
    }
    
    [Serializable]
    public class AppSignature
    {
        public string ios;
        public string android;
    }

    #endregion
    /// <summary>
    /// A limit plus a per-platform placement id. AdNoPlacement keeps only the limit, for formats
    /// that carry no placement id here.
    /// </summary>
    [Serializable]
    public class AdPlacement
    {
        public int limit;
        public PlacementId placementId;
    }

    [Serializable]
    public class AdNoPlacement
    {
        public int limit;
    }

    #region Admob

    /// <summary>
    /// Network name, app id pair and one AdPlacement for each of four formats: interstitial, reward
    /// video, banner and native.
    /// </summary>
    [Serializable]
    public class AdmobNetworks
    {
        public string network;
        public AppId appId;
        public AdPlacement interstitial;
        public AdPlacement rewardVideo;
        public AdPlacement banner;
        public AdPlacement nativeAd;
    }

    #endregion

    #region Facebook
    /// <summary>
    /// Same four formats as Admob, but with no app id.
    /// </summary>
    [Serializable]
    public class FacebookNetworks
    {
        public string network;
        public AdPlacement interstitial;
        public AdPlacement rewardVideo;
        public AdPlacement banner;
        public AdPlacement nativeAd;
    }

    #endregion

    #region iron-source

    [Serializable]
    public class IronsourceNetworks
    {
        public string network;

        public AdPlacement interstitial;
        public AdPlacement rewardVideo;
    }

    #endregion


    #region Unity-ads

    /// <summary>
    /// Unity Ads uses a game id pair in place of an app id.
    /// </summary>
    [Serializable]
    public class UnityadsNetworks
    {
        public string network;
        public GameId gameId;
        public AdPlacement interstitial;
        public AdPlacement rewardVideo;
    }

    #endregion
    
    #region Chartboost
    /// <summary>
    /// Chartboost carries app id and signature pairs, and its two formats hold only limits.
    /// </summary>
    [Serializable]
    public class ChartboostNetworks
    {
        public string network;
        public AppId appId;
        public AppSignature appSignature;
        public AdNoPlacement interstitial;
        public AdNoPlacement rewardVideo;
    }

    #endregion

    #region Vungle


    [Serializable]
    public class VungleNetworks
    {
        public string network;
        public AppId appId;
        public AdPlacement interstitial;
        public AdPlacement rewardVideo;
    }

    #endregion
    #region Applovin
    /// <summary>
    /// Only a network name and limits for two formats.
    /// </summary>
    [Serializable]
    public class ApplovinNetworks
    {
        public string network;
        public AdNoPlacement interstitial;
        public AdNoPlacement rewardVideo;
    }

    #endregion
    /// <summary>
    /// One AdOrdering per ad format.
    /// </summary>
    [Serializable]
    public class Setup
    {
        public AdOrdering interstitial;
        public AdOrdering rewardVideo;
        public AdOrdering banner;
        public AdOrdering nativeAd;
    }

    [Serializable]
    public class Networks
    {
        public AdmobNetworks admob;
        public FacebookNetworks facebook;
        public IronsourceNetworks ironsource;
        public UnityadsNetworks unityads;
        public ChartboostNetworks chartboost;
        public VungleNetworks vungle;
        public ApplovinNetworks applovin;
    }

    /// <summary>
    /// failback here is one string at mediation level, separate from the Fallback in each
    /// AdOrdering; System.String is the same type as string.
    /// </summary>
    [Serializable]
    public class Mediation
    {
        public Setup setup;
        public Networks networks;
        public String failback;
    }
    [Serializable]
    public class Links
    {
        public string actu;
    }
    
    /// <summary>
    /// Top of the config tree under RootObject: game, ui, mediation and links.
    /// </summary>
    [Serializable]
    public class Payload
    {
        public Game game;
        public Ui2 ui;
        public Mediation mediation;
        public Links links;
    }
    
    [Serializable]
    public class RootObject:global::poco.BaseRootObject
    {
        public Payload payload;
    }
}
