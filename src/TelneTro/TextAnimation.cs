using UnityEngine;
using TelneTro;

namespace TelneTro
{
    // This animates the text, typing it out one character at a time.
    public class TextAnimation : MonoBehaviour
    {
        public float MAX_TEXT_DELAY_AFTER_PRINT_TIME = .5f;     // If the text fits in the area, this will be the speed it is typed at
        public bool USE_TOTAL_PRINT_TIME = true;                // Use the total amount of time that it will take to print the text
        public float TEXT_PRINT_TOTAL_TIME = 2.0f;              // Set the total amount of time I want the text to take to print all of the letters (to make sure that text doesn't take forever to print)
        public bool RESET_ON_DISABLE = true;                    // Should the visible part of the text be reset when this gameobject is disabled?

        private GameObject m_textGameObject;
        private string m_stringToAnimate;
        private float m_animationStartTime;
        private SpriteText m_animatedText;
        private float m_totalNumOfCharsToPrint;
        private int m_charactersToAnimate;

        void OnEnable()
        {
            initializeText();
        }

        void Update()
        {
            textAnimationUpdate();
        }

        public string StringToAnimate
        {
            set
            {
                m_stringToAnimate = value;
            }
        }

        private void initializeText()
        {
            m_animatedText = GetComponent<SpriteText>();
            if (m_animatedText != null)
            {
                m_stringToAnimate = m_animatedText.Text;
            }

            // Check to make sure the text will animate in the amount of time specified. If not, speed up the animation.
            if (USE_TOTAL_PRINT_TIME && m_stringToAnimate != null)
            {
                // Example: 0.5 s per character times 10 characters is 5 s, which is over 2 s, so
                // the delay becomes 0.2 s. This overwrites the public field, so shorter strings
                // shown later keep the faster delay.
                if (MAX_TEXT_DELAY_AFTER_PRINT_TIME * m_stringToAnimate.Length > TEXT_PRINT_TOTAL_TIME)
                {
                    MAX_TEXT_DELAY_AFTER_PRINT_TIME = TEXT_PRINT_TOTAL_TIME / m_stringToAnimate.Length;
                }
            }
        }

        // Update animated text. The first time into this function we will find the string to animate
        public void textAnimationUpdate()
        {
            // If we don't have a string to animate, get that first
            if (m_stringToAnimate == null)
            {
                // This runs only while no string has been found, for example when no SpriteText
                // was present at enable time.
                initializeText();

                if (m_stringToAnimate == null)
                {
                    Debug.LogError(GetType() + ".Update() - m_stringToAnimate is null");
                }
            }

            // If we have a string to animate
            if (m_stringToAnimate != null)
            {
                // This is the time since the last character was revealed, not since the animation
                // began.
                float timeSinceLastChar = (Time.time - m_animationStartTime);

                // If this is past the print delay
                if (timeSinceLastChar > MAX_TEXT_DELAY_AFTER_PRINT_TIME)
                {
                    // Have we already reached the end animation?
                    if (m_charactersToAnimate <= m_stringToAnimate.Length)
                    {
                        // Print some more text
                        m_animatedText.Text = m_stringToAnimate.Substring(0, m_charactersToAnimate);
                        // The count goes up to Length inclusive, so the last step shows the whole
                        // string. It then passes Length and reveals nothing more until Reset.
                        m_charactersToAnimate++;
                        m_animationStartTime = Time.time;
                    }
                }
            }
        }

        void OnDisable()
        {
            // While typing, put the whole string back so it is read again in full when enabled
            if (m_animatedText != null && m_stringToAnimate != null && m_charactersToAnimate <= m_stringToAnimate.Length)
            {
                m_animatedText.Text = m_stringToAnimate;
            }

            if (RESET_ON_DISABLE)
            {
                Reset();
            }
        }

        // Reset the animation
        public void Reset()
        {
            m_charactersToAnimate = 0;
            // A start time of 0 makes the first step run as soon as Time.time passes the delay.
            m_animationStartTime = 0;
        }
    }
}
