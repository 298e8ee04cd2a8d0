using System.Collections.Generic;

namespace Assets.Scripts.GamePlay
{
    /// <summary>
    /// Keeps the state of the 'GamePlay Screen', 
    /// which shows characters talking and player interacting.
    /// </summary>
    public class GamePlayScreenState
    {
        public bool isCallMode;
        public bool isSMSMode;

        // Does the scene have a narrative text ([$]...)
        public bool sceneHasNarrative;

        // Who owns the text, if any
        public int npc_id;

        // Does the scene have panels for NPCs voice, emotions and mouth.
        public bool sceneHasNPC;

        // Does the scene have panels for our voice, emotions and mouth.
        public bool sceneHasMe;

        // Does the scene have panels for our thoughts.        
        public bool sceneHasMeThoughts;

        // Does the scene have a list of possible actions to take by us
        public bool sceneHasAnswers;

        // Does the scene have panels required for player interaction
        // (e.g. asking for a response)
        public bool sceneHasInputPanel;

        // e.g. Incoming Call, Sent SMS
        public string npcHeaderText;

        // NPC Voice, Emotion, Mouth, and actions (e.g poses, gestures)
        public string text;

        // female or male, currently - influences type of voice 
        public string gender;

        // Who is the NPC?
        public string npcName;

        // Expression on the face of NPC
        public string npcFace;

        // Controls whether to zoom on the face
        public bool npcZoom;

        // Possible actions we can take
        public List<string> answerTexts = new List<string>();

        // and their values
        public List<int> answerTextsValue = new List<int>();

        //--------------
        // What the Scene looks like
        //--------------

        public Weather weather;

        public bool endOfChapter_Completed;
        public int endOfChapter_Next;

        // Media
        public string sceneBackgroundUrl;

        public List<Character> characters;

        // Is there any sound being played? SFX or Ambient?
        // I think just keep this simple and not allow multiple events.
        public bool events_hasSound;
        public string events_soundUrl;

        public bool events_hasImage;
        public string events_imageUrl;

        public bool events_hasVibrate;
        public string events_vibrationPlan;

        // Y:Filters:rain,lightning
        public List<string> filters;

        // Scene has a input panel for the player, and it has an input placeholder
        public string sceneInputPanelPlaceholderText;

        public struct Weather
        {
            public bool isWeatherRain;
            public bool isWeatherSnow;
            public bool isWeatherFire;

            public void Clear()
            {
                isWeatherFire = false;
                isWeatherRain = false;
                isWeatherSnow = false;
            }
        }

        /// <summary>
        /// Character in the scene
        /// </summary>        
        public class Character
        {
            // animation, static picture
            public bool isAnimation;
            public string characterName;
            public int npc_id;
            public string mediaUrl;

            public static Character NewStatic(string characterName, int npc_id, string mediaUrl)
            {
                return new Character {characterName = characterName, npc_id = npc_id, mediaUrl = mediaUrl, isAnimation = false};
            }
            
            public static Character NewAnimated(string characterName, int npc_id, string animationName)
            {
                return new Character {characterName = characterName, npc_id = npc_id, mediaUrl = animationName, isAnimation = true};
            }
        }



        public GamePlayScreenState()
        {
            Reset();
        }

        public void CopyTo(GamePlayScreenState t)
        {
            t.isCallMode = isCallMode;
            t.isSMSMode = isSMSMode;
            t.npc_id = npc_id;
            t.events_hasSound = events_hasSound;


            t.sceneHasNarrative = sceneHasNarrative;
            t.sceneHasNPC = sceneHasNPC;
            t.sceneHasMe = sceneHasMe;
            t.sceneHasMeThoughts = sceneHasMeThoughts;
            t.sceneHasAnswers = sceneHasAnswers;
            t.sceneHasInputPanel = sceneHasInputPanel;

            // text for header of npc section
            t.npcHeaderText = npcHeaderText;

            t.text = text;
            t.gender = gender;
            t.npcName = npcName;
            t.npcFace = npcFace;
            t.npcZoom = npcZoom;

            t.answerTexts = answerTexts;
            t.answerTextsValue = answerTextsValue;

            t.weather = weather;
            t.endOfChapter_Completed = endOfChapter_Completed;
            t.endOfChapter_Next = endOfChapter_Next;

            t.sceneBackgroundUrl = sceneBackgroundUrl;
            t.characters = characters;


            t.events_hasSound = events_hasSound;
            t.events_soundUrl = events_soundUrl;
            t.events_hasImage = events_hasImage;
            t.events_imageUrl = events_imageUrl;
            t.events_hasVibrate = events_hasVibrate;
            t.events_vibrationPlan = events_vibrationPlan;

            t.filters = filters;

            t.sceneInputPanelPlaceholderText = sceneInputPanelPlaceholderText;
        }

        public void Reset()
        {
            isCallMode = false;
            isSMSMode = false;
            npc_id = 0;
            events_hasSound = false;

            sceneHasNarrative = false;
            sceneHasNPC = false;
            sceneHasMe = false;
            sceneHasMeThoughts = false;
            sceneHasAnswers = false;
            sceneHasInputPanel = false;

            npcHeaderText = string.Empty;

            text = string.Empty;
            gender = string.Empty;
            npcName = string.Empty;
            npcFace = string.Empty;
            npcZoom = false;

            answerTexts = new List<string>();
            answerTextsValue = new List<int>();

            weather.Clear();
            endOfChapter_Completed = false;
            endOfChapter_Next = -1;

            sceneBackgroundUrl = string.Empty;
            characters = new List<Character>();


            events_hasSound = false;
            events_soundUrl = string.Empty;

            events_hasImage = false;
            events_imageUrl = string.Empty;

            events_hasVibrate = false;
            events_vibrationPlan = string.Empty;


            filters = new List<string>();
            sceneInputPanelPlaceholderText = string.Empty;
        }
    }
}
