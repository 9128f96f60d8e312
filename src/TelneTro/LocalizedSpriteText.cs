using UnityEngine;
using System;

namespace TelneTro
{    
	public class LocalizedSpriteText : WELRITECSpriteText
	{
		// The tag to use to look up the localized text
	    public string Tag = null;
        // Whether or not to localize on enable
        public bool LocalizeOnEnable = false;
        // Whether or not to localize when becomes visible. (dynamic sprite -> SpriteText wont rebuild when becomes visible).
        public bool LocalizeOnBecameVisible = false;
        // Whether or not to ignore if tag is empty.
        public bool IgnoreEmptyTag = false;
        // Whether or not to strip out newlines characters.
        public bool StripNewLines = false;
        
        /// <summary>
        /// Kept so that LocalizeFromTag can reapply the same arguments later, for example on
        /// enable.
        /// </summary>
        private object[] m_FormatItems;

        protected override void OnEnable()
        {
            // Runs before base.OnEnable so the base class sees the localized Text.
            if (LocalizeOnEnable)
                LocalizeFromTag();

            base.OnEnable();
        }

        private void OnBecameVisible()
        {
            // Uses the bare string for Tag, without format items or newline stripping.
            if (LocalizeOnBecameVisible)
                Text = LocalizationManager.Instance.GetStringByTag(Tag);
        }

        //-----------------------------------------------------------------------------
        // Purpose: Sets the tag, and the localized Text
        //-----------------------------------------------------------------------------
        public void SetLocalizedTextAndTag(string tag)
        {
            // A null array skips string.Format, so braces in the string stay literal.
            SetLocalizedTextAndTag(tag, null);
        }

		//-----------------------------------------------------------------------------
		// Purpose: Sets the tag, and the localized Text with given format items.
		//-----------------------------------------------------------------------------
		public void SetLocalizedTextAndTag(string tag, object formatItem)
		{
			// Even a single null item is wrapped, so the string still goes through string.Format;
			// "{0} kills" with 5 gives "5 kills".
			SetLocalizedTextAndTag(tag, new object[]{ formatItem });
		}

        //-----------------------------------------------------------------------------
        // Purpose: Sets the tag, and the localized Text with given format items.
        //-----------------------------------------------------------------------------
        public void SetLocalizedTextAndTag(string tag, params object[] formatItems)
        {
            m_FormatItems = formatItems;
            object[] localizedFormatItems = null;
            if (m_FormatItems != null)
            {
                localizedFormatItems = new object[ m_FormatItems.Length ];
                for (int i = 0; i < m_FormatItems.Length; i++)
                {
                    // If the format item is a string, look for a localized version of it.
                    object formatItem = m_FormatItems[i];
                    if (formatItem is string)
                    {
                        // String items are treated as tags themselves, with the item also passed
                        // as the fallback.
                        localizedFormatItems[i] = LocalizationManager.Instance.GetStringByTag((string)formatItem, (string)formatItem);
                    }
                    else
                    {
                        localizedFormatItems[i] = formatItem;
                    }
                }
            }

            string localString = LocalizationManager.Instance.GetStringByTag(tag);
            // Stripping happens before formatting, so newlines inside format items survive. The
            // escaped two-character form is replaced first, then real newlines.
            if (StripNewLines)
                localString = localString.Replace( "\\n", " " ).Replace( "\n", " " );

            Text = (localizedFormatItems == null) ? localString : string.Format(localString, localizedFormatItems);
            // Tag is stored after Text, so a later LocalizeFromTag rebuilds the same text from the
            // same arguments.
            Tag = tag;
        }

        public void LocalizeFromTag()
        {
            if (!string.IsNullOrEmpty(Tag))
            {                                
                string stringByTag = LocalizationManager.Instance.GetStringByTag(Tag);
                // When the tag has no string, the current Text is itself looked up as a tag.
                if (string.IsNullOrEmpty(stringByTag))
                {
                    // If there was no string for the tag, use the current text
                    Text = LocalizationManager.Instance.GetStringByTag(Text, Text);            
                }
                else 
                {
                    // An empty item array leaves the string unformatted here, and StripNewLines is
                    // not applied on this path.
                    if (m_FormatItems != null && m_FormatItems.Length > 0)
                    {
                        object[] localizedFormatItems = new object[m_FormatItems.Length];
                        for (int i = 0; i < m_FormatItems.Length; i++)
                        {
                            // If the format item is a string, look for a localized version of it.
                            object formatItem = m_FormatItems[i];
                            if (formatItem is string)
                            {
                                localizedFormatItems[i] = LocalizationManager.Instance.GetStringByTag((string)formatItem, (string)formatItem);
                            }
                            else
                            {
                                localizedFormatItems[i] = formatItem;
                            }
                        }
                        Text = string.Format(stringByTag, localizedFormatItems);
                    }
                    else
                        Text = stringByTag;
                }
            }
            else
            {
                // With IgnoreEmptyTag set, an empty Tag leaves Text as it is.
                if (!IgnoreEmptyTag)
                {
                    Text = "NOT LOCALIZED";
                }
            }
        }
	}
}
