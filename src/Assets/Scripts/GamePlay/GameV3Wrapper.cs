/*
 * Turns chapter responses from the server into a GamePlayScreenState and drives the chapter's
 * network flow. GameV3SceneParser.Parse runs a fixed chain of steps over one response, and each
 * step fills part of the state. The character step also rewrites each element's text slots in
 * place, and the last step relies on that. GameV3Wrapper starts a chapter with a PUT and keeps
 * that response aside while it fetches the chapter's asset list and waits for AssetCache to
 * download it. Only then does it parse the initial state and call the caller's loaded callback.
 * Answers and typed input share one PUT path, and its parsed result goes straight to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Newtonsoft.Json;
using ThirdParty.Notifications;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.GamePlay
{
    /// <summary>
    /// The only state is the ti scratch array, so one instance can parse any number of responses
    /// one after another, but overlapping calls would overwrite each other's slots.
    /// </summary>
    internal class GameV3SceneParser
    {
        /// <summary>
        /// Scratch slots for the eleven texts a0..a10; each SortAndCleanTextsArray call overwrites
        /// all of them before use.
        /// </summary>
        private ChapterDataResponse.TextItem[] ti = new ChapterDataResponse.TextItem[11];

        public GameV3SceneParser()
        {
        }

        /// <summary>
        /// The order matters: ParseCharacters compacts every element's texts before
        /// ParseSceneElements reads a1 and a2. ParseFilters must also set filters before
        /// ParseSceneElements checks them for "thoughts".
        /// </summary>
        public void Parse(ChapterDataResponse.RootObject response, out GamePlayScreenState stateOut)
        {
            GamePlayScreenState state = new GamePlayScreenState();
            state = ParseWeather(response, state);
            state = ParseEndOfChapter(response, state);
            state = ParseBackgroundImage(response, state);
            state = ParseCharacters(response, state);
            state = ParseExtraEvents(response, state);
            state = ParseSMSorPhoneModes(response, state);
            state = ParseFilters(response, state);
            state = ParseSceneElements(response, state);
            stateOut = state;
        }

        private GamePlayScreenState ParseWeather(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            // response.payload.plan is dereferenced here without a check, so every response
            // reaching the parser needs a plan.
            if (response.payload.plan.functions != null && response.payload.plan.functions.Count > 0)
            {
                for (int i = 0; i < response.payload.plan.functions.Count; i++)
                {
                    ChapterDataResponse.Function function = response.payload.plan.functions[i];
                    // Each "weather" function can turn on several flags, and flags are only ever
                    // set here, so rain and snow named in two separate functions both stay on.
                    if (function.method.Equals("weather"))
                    {
                        for (int j = 0; j < function.parameters.Count; j++)
                        {
                            string param = function.parameters[j];
                            if (param.Equals("rain"))
                            {
                                currState.weather.isWeatherRain = true;
                            }

                            if (param.Equals("snow"))
                            {
                                currState.weather.isWeatherSnow = true;
                            }

                            if (param.Equals("fire"))
                            {
                                currState.weather.isWeatherFire = true;
                            }
                        }
                    }
                }
            }
            return currState;
        }

        private GamePlayScreenState ParseEndOfChapter(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            // Only a chapter state of exactly "completed" marks the end; a missing next chapter id
            // is stored as -1.
            if (response.payload.events != null
                && response.payload.events.chapter != null
                && response.payload.events.chapter.state != null
                && response.payload.events.chapter.state.Equals("completed"))
            {
                currState.endOfChapter_Completed = true;
                currState.endOfChapter_Next = response.payload.events.chapter.next == null ? -1 : response.payload.events.chapter.next.Value;
            }
            return currState;
        }

        private GamePlayScreenState ParseBackgroundImage(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            // The background keeps its default when the place or its token is missing.
            if (response.payload.place != null && response.payload.place.token != null)
                currState.sceneBackgroundUrl = response.payload.place.token;
            return currState;
        }

        private GamePlayScreenState ParseCharacters(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            if (response.payload.plan.elements != null)
            {
                for (int i = 0; i < response.payload.plan.elements.Count; i++)
                {
                    ChapterDataResponse.Element el = response.payload.plan.elements[i];
                    // Runs for every element, including ones skipped below, and rewrites el.texts
                    // in place so later steps see compacted slots.
                    SortAndCleanTextsArray(el.texts);
                    // Only elements with a media token become characters. An empty image gives a
                    // static character with no token, a named animation gives an animated one, and
                    // anything else gives a static one with the media token.
                    if (el.media != null && el.media.token != null)
                    {
                        if (el.media.image == null || el.media.image.Length == 0)
                        {
                            currState.characters.Add(GamePlayScreenState.Character.NewStatic(el.name, el.npc_id, null));
                        }
                        else if (el.animation != null && el.animation.name != null)
                        {
                            currState.characters.Add(GamePlayScreenState.Character.NewAnimated(el.name, el.npc_id, el.animation.name));
                        }
                        else
                        {
                            currState.characters.Add(GamePlayScreenState.Character.NewStatic(el.name, el.npc_id, el.media.token));
                        }
                    }
                }
            }
            return currState;
        }

        /// <summary>
        /// Compacts an element's eleven text slots so the non-empty ones come first in their
        /// original order, strips HTML, and writes them back one slot later into a1..a10 with a0
        /// cleared. A slot is empty when it or its text is null, and texts itself must not be null.
        /// Example: a0 null, a1 "Hi", a2 null, a3 "Yes" end as a1 "Hi", a2 "Yes" and every other
        /// slot null.
        /// </summary>
        private void SortAndCleanTextsArray(ChapterDataResponse.Texts texts)
        {
            ti[0] = texts.a0;
            ti[1] = texts.a1;
            ti[2] = texts.a2;
            ti[3] = texts.a3;
            ti[4] = texts.a4;
            ti[5] = texts.a5;
            ti[6] = texts.a6;
            ti[7] = texts.a7;
            ti[8] = texts.a8;
            ti[9] = texts.a9;
            ti[10] = texts.a10;
            int TOTAL_COUNT = 11;
            int i = 0, j = 0;
            // When slot i is empty, everything after it shifts left one place and i does not
            // advance, so the slot's new occupant is checked next. The loop ends when nothing
            // non-empty remains from i on, or when a non-empty slot 10 pushes i to 11.
            while (i < TOTAL_COUNT)
            {
                if (ti[i] == null || ti[i].text == null)
                {
                    j = i;
                    for (; j < TOTAL_COUNT - 1; j++)
                    {
                        ti[j] = ti[j + 1];
                        ti[j + 1] = null;
                    }
                    // Without this check, a tail of empty slots would shift nulls forever, because
                    // i never moves past an empty slot.
                    bool alldone = true;
                    for (j = i; j <= TOTAL_COUNT - 1; j++)
                    {
                        if (ti[j] != null && ti[j].text != null)
                        {
                            alldone = false;
                        }
                    }
                    if (alldone)
                        break;
                }
                else
                {
                    i++;
                }
            }
            i = 0;
            // HTML stripping covers indices 0..9, the ones written back below.
            for (; i < 10; i++)
            {
                if (ti[i] != null && ti[i].text != null)
                {
                    ti[i].text = Utils.RemoveHTMLTagsFromText(ti[i].text);
                }
            }
            // The write-back is offset by one, so the first non-empty text always lands in a1, and
            // a0 stays null for ReadBuildTextFromElement.
            texts.a1 = ti[0];
            texts.a2 = ti[1];
            texts.a3 = ti[2];
            texts.a4 = ti[3];
            texts.a5 = ti[4];
            texts.a6 = ti[5];
            texts.a7 = ti[6];
            texts.a8 = ti[7];
            texts.a9 = ti[8];
            texts.a10 = ti[9];
            texts.a0 = null;
        }

        private GamePlayScreenState ParseExtraEvents(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            if (response.payload.plan != null && response.payload.plan.events != null)
            {
                for (int i = 0; i < response.payload.plan.events.Count; i++)
                {
                    ChapterDataResponse.PlanEvent planEvent = response.payload.plan.events[i];
                    if (planEvent.name != null)
                    {
                        // Names are matched independently; when an image or sound event repeats,
                        // the last one's file wins.
                        if (planEvent.name.Equals("image"))
                        {
                            currState.events_hasImage = true;
                            currState.events_imageUrl = planEvent.file;
                        }
                        if (planEvent.name.Equals("vibrate"))
                        {
                            currState.events_hasVibrate = true;
                            // The pattern starts with 0 and appends each parameter followed by 25,
                            // so parameters "200" and "100" give "0,200,25,100,25".
                            string plan = "0";
                            for (int j = 0; j < planEvent.parameters.Count; j++)
                            {
                                plan += ",";
                                plan += planEvent.parameters[j];
                                plan += ",25";
                            }
                            currState.events_vibrationPlan = plan;
                        }
                        if (planEvent.name.Equals("sound"))
                        {
                            currState.events_hasSound = true;
                            currState.events_soundUrl = planEvent.file;
                        }
                    }
                }
            }
            return currState;
        }

        private GamePlayScreenState ParseSMSorPhoneModes(ChapterDataResponse.RootObject response, GamePlayScreenState currState)
        {
            if (response.payload.plan != null)
            {
                if (response.payload.plan.modes != null)
                {
                    // Both modes can be set at once. npc_id is copied whenever a plan exists, even
                    // when it has no modes.
                    if (response.payload.plan.modes.Contains("sms"))
                    {
                        currState.isSMSMode = true;
                    }
                    if (response.payload.plan.modes.Contains("call"))
                    {
                        currState.isCallMode = true;
                    }
                }
                currState.npc_id = response.payload.plan.npc_id;
            }
            return currState;
        }

        private GamePlayScreenState ParseFilters(ChapterDataResponse.RootObject chapterData, GamePlayScreenState currState)
        {
            // Copies the filters reference unchanged; ParseSceneElements later calls Contains on
            // it, so it must be set before that check is reached.
            currState.filters = chapterData.payload.plan.filters;
            return currState;
        }

        /// <summary>
        /// Reads only elements whose speaker flag is set, and sets the scene kind from the element
        /// type. A "me" element yields an input panel, a single line (plain or thoughts) or an
        /// answer list; "narrative" and "npc" elements yield text. Shared fields such as text are
        /// overwritten, so among several speaking elements the last one that sets a field wins.
        /// </summary>
        private GamePlayScreenState ParseSceneElements(ChapterDataResponse.RootObject chapterData, GamePlayScreenState currState)
        {
            if (chapterData.payload.plan != null && chapterData.payload.plan.elements != null)
            {
                for (int i = 0; i < chapterData.payload.plan.elements.Count; i++)
                {
                    ChapterDataResponse.Element el = chapterData.payload.plan.elements[i];
                    if (el.type.Equals("me"))
                    {
                        if (el.speaker)
                        {
                            // An input label takes priority over texts, which are used only when
                            // no input a1..a5 carries a label.
                            ChapterDataResponse.InputLabel inputLabel = GetElementInputLabel(el);
                            if (inputLabel != null)
                            {
                                currState.sceneHasInputPanel = true;
                                currState.sceneInputPanelPlaceholderText = inputLabel.placeholder;
                            }
                            else if (el.texts.a2.text == null)
                            {
                                if (currState.filters.Contains("thoughts"))
                                {
                                    currState.text = el.texts.a1.text;
                                    currState.npcHeaderText = el.name_alias;
                                    currState.sceneHasMeThoughts = true;
                                }
                                else
                                {
                                    currState.text = el.texts.a1.text;
                                    currState.npcHeaderText = el.name_alias;
                                    currState.sceneHasMe = true;
                                }
                            }
                            else
                            {
                                currState.sceneHasAnswers = true;
                                // Both lists are cleared and filled in step, so
                                // answerTextsValue[k] belongs to answerTexts[k]. For example,
                                // filled slots a1 and a2 give two entries in each list.
                                currState.answerTexts.Clear();
                                currState.answerTextsValue.Clear();
                                if (el.texts.a1 != null && el.texts.a1.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a1.text);
                                    currState.answerTextsValue.Add(el.texts.a1.value);
                                }
                                if (el.texts.a2 != null && el.texts.a2.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a2.text);
                                    currState.answerTextsValue.Add(el.texts.a2.value);
                                }
                                if (el.texts.a3 != null && el.texts.a3.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a3.text);
                                    currState.answerTextsValue.Add(el.texts.a3.value);
                                }
                                if (el.texts.a4 != null && el.texts.a4.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a4.text);
                                    currState.answerTextsValue.Add(el.texts.a4.value);
                                }
                                if (el.texts.a5 != null && el.texts.a5.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a5.text);
                                    currState.answerTextsValue.Add(el.texts.a5.value);
                                }
                                if (el.texts.a6 != null && el.texts.a6.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a6.text);
                                    currState.answerTextsValue.Add(el.texts.a6.value);
                                }
                                if (el.texts.a7 != null && el.texts.a7.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a7.text);
                                    currState.answerTextsValue.Add(el.texts.a7.value);
                                }
                                if (el.texts.a8 != null && el.texts.a8.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a8.text);
                                    currState.answerTextsValue.Add(el.texts.a8.value);
                                }
                                if (el.texts.a9 != null && el.texts.a9.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a9.text);
                                    currState.answerTextsValue.Add(el.texts.a9.value);
                                }
                                if (el.texts.a10 != null && el.texts.a10.text != null)
                                {
                                    currState.answerTexts.Add(el.texts.a10.text);
                                    currState.answerTextsValue.Add(el.texts.a10.value);
                                }
                            }
                        }
                    }
                    else if (el.type.Equals("narrative"))
                    {
                        // Narrative text joins all slots, while a "me" line uses a1 alone.
                        if (el.speaker)
                        {
                            currState.sceneHasNarrative = true;
                            currState.text = ReadBuildTextFromElement(el);
                        }
                    }
                    else if (el.type.Equals("npc"))
                    {
                        if (el.speaker)
                        {
                            currState.sceneHasNPC = true;
                            currState.npcHeaderText = el.name_alias;
                            // An alias that is missing or empty falls back to the element's name.
                            if (currState.npcHeaderText == null || currState.npcHeaderText.Length == 0)
                            {
                                currState.npcHeaderText = el.name;
                            }
                            currState.text = ReadBuildTextFromElement(el);
                            currState.gender = el.gender;
                            currState.npcName = el.name;
                            currState.npcZoom = el.zoom;
                            currState.npcFace = el.face;
                        }
                    }
                }
            }
            return currState;
        }

        /// <summary>
        /// Returns the first of inputs a1..a5 with a non-empty label. It returns null when the
        /// element has no inputs, is not a speaker, or has no labeled input.
        /// </summary>
        private ChapterDataResponse.InputLabel GetElementInputLabel(ChapterDataResponse.Element el)
        {
            if (el.inputs != null && el.speaker)
            {
                if (el.inputs.a1 != null && !String.IsNullOrEmpty(el.inputs.a1.label))
                {
                    return el.inputs.a1;
                }
                if (el.inputs.a2 != null && !String.IsNullOrEmpty(el.inputs.a2.label))
                {
                    return el.inputs.a2;
                }
                if (el.inputs.a3 != null && !String.IsNullOrEmpty(el.inputs.a3.label))
                {
                    return el.inputs.a3;
                }
                if (el.inputs.a4 != null && !String.IsNullOrEmpty(el.inputs.a4.label))
                {
                    return el.inputs.a4;
                }
                if (el.inputs.a5 != null && !String.IsNullOrEmpty(el.inputs.a5.label))
                {
                    return el.inputs.a5;
                }
            }
            return null;
        }

        /// <summary>
        /// Concatenates every non-null text from a0..a10 with no separator, so a1 "Hello " and a2
        /// "world" give "Hello world", and an element without texts gives an empty string.
        /// </summary>
        private string ReadBuildTextFromElement(ChapterDataResponse.Element el)
        {
            string s = string.Empty;
            if (el.texts.a0 != null && el.texts.a0.text != null)
            {
                s += el.texts.a0.text;
            }
            if (el.texts.a1 != null && el.texts.a1.text != null)
            {
                s += el.texts.a1.text;
            }
            if (el.texts.a2 != null && el.texts.a2.text != null)
            {
                s += el.texts.a2.text;
            }
            if (el.texts.a3 != null && el.texts.a3.text != null)
            {
                s += el.texts.a3.text;
            }
            if (el.texts.a4 != null && el.texts.a4.text != null)
            {
                s += el.texts.a4.text;
            }
            if (el.texts.a5 != null && el.texts.a5.text != null)
            {
                s += el.texts.a5.text;
            }
            if (el.texts.a6 != null && el.texts.a6.text != null)
            {
                s += el.texts.a6.text;
            }
            if (el.texts.a7 != null && el.texts.a7.text != null)
            {
                s += el.texts.a7.text;
            }
            if (el.texts.a8 != null && el.texts.a8.text != null)
            {
                s += el.texts.a8.text;
            }
            if (el.texts.a9 != null && el.texts.a9.text != null)
            {
                s += el.texts.a9.text;
            }
            if (el.texts.a10 != null && el.texts.a10.text != null)
            {
                s += el.texts.a10.text;
            }
            return s;
        }
    }

    public class GameV3Wrapper : BaseGameWrapper
    {
        private GameV3SceneParser sceneParser = new GameV3SceneParser();
        /// <summary>
        /// The chapter start response, held until the assets finish downloading and then parsed in
        /// OnImagesLoaded; it stays in place while a failed asset fetch is retried.
        /// </summary>
        private ChapterDataResponse.RootObject postponeResponse;
        private Action onDataLoadedAction;
        /// <summary>
        /// Both callbacks come from the latest StartChapter call; onDataProgress is handed to
        /// AssetCache to report download progress.
        /// </summary>
        private Action<string, int, int> onDataProgress;
        /// <summary>
        /// Assigned only in OnImagesLoaded and returned by GetInitialGamePlayScreenState.
        /// </summary>
        private GamePlayScreenState startGameState;

        public override void SendAnswer(Action<GamePlayScreenState> OnAnswerReceived)
        {
            // Without an explicit choice, answer 1 is sent with an empty body.
            _SendAnswer(1, String.Empty, OnAnswerReceived);
        }

        public override void SendAnswer(int answerId, Action<GamePlayScreenState> OnAnswerReceived)
        {
            _SendAnswer(answerId, String.Empty, OnAnswerReceived);
        }

        public override void SendInputString(string text, Action<GamePlayScreenState> OnAnswerReceived)
        {
            // Json.NET turns the string into a quoted, escaped JSON literal, so the input Hi "Bob"
            // becomes "Hi \"Bob\"" and the hand-built body stays valid JSON.
            string justTextSerialized = JsonConvert.SerializeObject(text, Newtonsoft.Json.Formatting.None);
            string serializedPutData = "{ \"inputs\": { \"1\": " + justTextSerialized + "} }";
            _SendAnswer(1, serializedPutData, OnAnswerReceived);
        }

        /// <summary>
        /// When any ParseResponse check fails, the callback is never invoked. On success the new
        /// scene is parsed, tagged in OneSignal and handed to the caller.
        /// </summary>
        private void _SendAnswer(int answerSelected, string serializedPutData, Action<GamePlayScreenState> OnAnswerReceived)
        {
            // The answer URL depends on answerSelected and on whether the config string npcType
            // equals "animated".
            CSRequestHelper helper = new CSRequestHelper()
            {
                Uri = RestApi.getAPI_ChapterAnswer(answerSelected, Config.GetConfigString("npcType").Equals("animated")),
                Method = "PUT",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                BodyString = serializedPutData
            };
            ClientServerManager.SendServerCall<string>(helper, new UnityAction<string>((response) =>
            {
                ChapterDataResponse.RootObject newChapterData = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);
                if (ParseResponse(newChapterData))
                {
                    GamePlayScreenState state;
                    sceneParser.Parse(newChapterData, out state);
                    SendTagsToOneSignal(state);
                    OnAnswerReceived.Invoke(state);
                }
            }), true, false);
        }

        /// <summary>
        /// Records the current line and the speaker header as OneSignal tags.
        /// </summary>
        private void SendTagsToOneSignal(GamePlayScreenState state)
        {
            OneSignalManager.SharedInstance.AddTag("speaker_sentence", state.text);
            OneSignalManager.SharedInstance.AddTag("speaker_name", state.npcHeaderText);
        }

        /// <summary>
        /// The sequence is: show the loading panel, PUT the chapter start, validate, keep the
        /// response, then call ReadAssets. The caller's onDataLoaded fires only after the assets
        /// download successfully.
        /// </summary>
        public override void StartChapter(int chapterId, Action onDataLoaded, Action<string, int, int> onProgress)
        {
            LoadingPanel.instance.EnableDisableObject(true, false);
            onDataLoadedAction = onDataLoaded;
            onDataProgress = onProgress;
            CSRequestHelper helper = new CSRequestHelper()
            {
                Uri = RestApi.getAPI_ChapterStart(chapterId),
                Method = "PUT",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new ChapterDataResponse.InputParamsAnswer() { api = "unity" }
            };
            ClientServerManager.SendServerCall<string>(helper, new UnityAction<string>((response) =>
            {
                ChapterDataResponse.RootObject newChapterData = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);
                if (ParseResponse(newChapterData))
                {
                    if (GameManager.instance.Response_IsLoggedOut(newChapterData))
                    {
                        return;
                    }
                    else if (GameManager.instance.Response_HasErrors(newChapterData))
                    {
                        GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", newChapterData, true);
                        return;
                    }
                    // Parsing is postponed, so the first scene is built only after the asset
                    // download succeeds.
                    postponeResponse = newChapterData;
                    ReadAssets();
                }
            }), true, false);
        }

        /// <summary>
        /// Fetches the chapter's asset list and passes it to AssetCache; the retry in
        /// OnImagesLoaded calls this method again.
        /// </summary>
        private void ReadAssets()
        {
            LoadingPanel.instance.EnableDisableObject(true, false);
            CSRequestHelper helper = new CSRequestHelper()
            {
                Uri = RestApi.getAPI_GetChapterAssets(),
                Method = "GET",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };
            ClientServerManager.SendServerCall<string>(helper, new UnityAction<string>((response) =>
            {
                GetChapterAssetsResponse.RootObject newChapterData = JsonUtility.FromJson<GetChapterAssetsResponse.RootObject>(response);
                if (GameManager.instance.Response_IsLoggedOut(newChapterData))
                {
                    LoadingPanel.instance.EnableDisableObject(false, false);
                    return;
                }
                else if (GameManager.instance.Response_HasErrors(newChapterData))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_GetChapterAssets", newChapterData, true);
                    LoadingPanel.instance.EnableDisableObject(false, false);
                    return;
                }
                else
                {
                    // Dictionary of assets
                    Dictionary<string, Asset> assets = new Dictionary<string, Asset>();
                    // NPC items are collected before place items and keyed by token. A token
                    // already present keeps its first URL, so a token shared by NPCs and places is
                    // queued once, and none of these entries is marked expirable.
                    foreach (var npc in newChapterData.payload.npcs)
                    {
                        foreach (var item in npc.items)
                        {
                            if (!assets.ContainsKey(item.token))
                            {
                                Asset a = new Asset() { srcUrl = item.url, isExpirable = false };
                                assets.Add(item.token, a);
                            }
                        }
                    }
                    foreach (var place in newChapterData.payload.places)
                    {
                        foreach (var item in place.items)
                        {
                            if (!assets.ContainsKey(item.token))
                            {
                                Asset a = new Asset() { srcUrl = item.url, isExpirable = false };
                                assets.Add(item.token, a);
                            }
                        }
                    }
                    // onDataProgress receives progress from the cache, and OnImagesLoaded receives
                    // the overall result.
                    AssetCache.instance.EnqueueResAndWait(assets, OnImagesLoaded, onDataProgress);
                }
            }), true, false);
        }

        /// <summary>
        /// The checks run in this order: logged out, out of PA points, then other errors. Each
        /// failing case hides the loading panel and returns false; true means the caller may parse
        /// the response.
        /// </summary>
        private bool ParseResponse(ChapterDataResponse.RootObject response)
        {
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                LoadingPanel.instance.EnableDisableObject(false, false);
                return false;
            }
            else if (Response_OutOfPAPoints(response))
            {
                // The popup's callback always switches to the main menu, and a button result of 1
                // also opens the bank.
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE", false),
                    LocalizationManager.SharedInstance.GetValueForKey("OUT_OF_PA", false), new Action<int>((btnResult) =>
                {
                    GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
                    if (btnResult == 1)
                    {
                        MenuScreen.instance.BankClickEvent();
                    }
                }), false, true);
                LoadingPanel.instance.EnableDisableObject(false, false);
                return false;
            }
            else if (GameManager.instance.Response_HasErrors(response))
            {
                GameManager.instance.Response_ShowErrors("ChapterTitleScreen.ParseResponse", response, true);
                LoadingPanel.instance.EnableDisableObject(false, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// On failure, Response_ErrorRetry gets ReadAssets as the retry action, which fetches the
        /// asset list again while postponeResponse is kept. On success the stored response becomes
        /// startGameState before onDataLoadedAction runs, so the caller can read it through
        /// GetInitialGamePlayScreenState.
        /// </summary>
        private void OnImagesLoaded(bool success)
        {
            if (!success)
            {
                GameManager.instance.Response_ErrorRetry(1, () => { ReadAssets(); });
            }
            else
            {
                // All ok!
                LoadingPanel.instance.EnableDisableObject(false, false);
                sceneParser.Parse(postponeResponse, out startGameState);
                onDataLoadedAction.Invoke();
            }
        }

        public override GamePlayScreenState GetInitialGamePlayScreenState()
        {
            return startGameState;
        }

        private bool Response_OutOfPAPoints(ChapterDataResponse.RootObject response)
        {
            // Returns true only when events.bank is exactly "consumable"; missing events or a
            // missing bank count as false.
            if (response.payload.events != null && response.payload.events.bank != null && response.payload.events.bank.Equals("consumable"))
            {
                return true;
            }
            return false;
        }
    }
}
