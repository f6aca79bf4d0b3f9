/*
 * Keeps the sound and music mute choices in PlayerPrefs and applies them by setting each listed
 * audio category to volume 0 or 1 and flipping the matching mute button. The properties save and
 * apply together, while SetSoundMute and SetMusicMute only apply; Start calls RefreshMutes so
 * saved choices take effect at launch.
 */
using UnityEngine;

namespace DWTD4
{
	public class Settings : MonoBehaviour
	{
        public static Settings Inst { get; private set; }
        public bool SoundMuted {
            get => PlayerPrefs.GetInt("SoundMuted", 0) == 1;
            set {
                PlayerPrefs.SetInt("SoundMuted", value ? 1 : 0);
                SetSoundMute(value);
            }
        }

        public bool MusicMuted {
            get => PlayerPrefs.GetInt("MusicMuted", 0) == 1;
            set
            {
                PlayerPrefs.SetInt("MusicMuted", value ? 1 : 0);
                SetMusicMute(value);
            }
        }
        /// <summary>
        /// AudioController category names silenced together by the sound toggle; musicCategories
        /// plays the same role for music.
        /// </summary>
        public string[] soundCategories;
        public string[] musicCategories;

        private void Awake()
        {
            Inst = this;
        }

        void Start()
		{
            RefreshMutes();
		}

		public void ToggleSoundMute()
		{
            SoundMuted = !SoundMuted;
        }

        public void SetSoundMute(bool mute)
        {
            float vol = mute ? 0 : 1;
            for (int i = 0; i < soundCategories.Length; i++)
            {
                AudioController.SetCategoryVolume(soundCategories[i], vol);
            }
            UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.MuteSoundButton, mute);
        }

        public void ToggleMusicMute()
        {
            MusicMuted = !MusicMuted;
        }

        public void SetMusicMute(bool mute)
        {
            float vol = mute ? 0 : 1;
            for (int i = 0; i < musicCategories.Length; i++)
            {
                AudioController.SetCategoryVolume(musicCategories[i], vol);
            }
            UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.MuteMusicButton, mute);
        }

        /// <summary>
        /// Reapplies the saved flags without writing them back.
        /// </summary>
        public void RefreshMutes()
        {
            SetSoundMute(SoundMuted);
            SetMusicMute(MusicMuted);
        }
	}
}
