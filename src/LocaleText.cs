/*
 * Shows localized text on whichever text component the GameObject carries: a Unity TextMesh or an
 * EasyFontTextMesh. Text is found in LocaleManager.instance.xDocLocale by matching a "string"
 * element's name attribute, and placeholder keys can optionally be replaced. The font size is then
 * rebuilt from a remembered base size, scaled by the locale's percentage and the element's
 * ScaleFactor attribute. Awake picks the component path and captures the base size, and OnEnable
 * hooks locale changes and refreshes at once. Each public Set method passes the call on to a
 * TextMesh or EasyFontTextMesh variant.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;

public class LocaleText : MonoBehaviour
{
    /// <summary>
    /// Key of the string last looked up. OnLocaleChanged re-applies it, and every ...TextID setter
    /// and GetLocaleString overwrite it, but the ...String setters leave it alone. A locale change
    /// therefore replaces directly set or formatted text with the plain string for this key, or
    /// clears a TextMesh when the key is empty.
    /// </summary>
    public string TxtID = string.Empty;
    /// <summary>
    /// Set only in Awake. When false, every call goes down the EasyFontTextMesh path, which needs
    /// that component on the same object.
    /// </summary>
    private bool isTextMesh;
    /// <summary>
    /// Base size before any scaling. Each setter scales from this value, not from the component's
    /// current size, so repeated refreshes do not compound. For example, a base of 40 stays 40 even
    /// after the mesh shows 43.
    /// </summary>
    private float textFontSize;

    private void Awake()
    {
        // Awake runs before OnEnable, so isTextMesh is decided before the first locale refresh
        // reads it.
        if (this.transform.GetComponent<TextMesh>() != null) { isTextMesh = true; }

        // Without a TextMesh, this reads EasyFontTextMesh.Size, so an object with neither
        // component throws here.
        textFontSize = isTextMesh ? ((textFontSize == 0) ? this.transform.GetComponent<TextMesh>().fontSize : textFontSize) : ((textFontSize == 0) ? this.transform.GetComponent<EasyFontTextMesh>().Size : textFontSize);
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps disabled objects from being
        // refreshed and avoids double subscription across enable cycles.
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        // If no manager exists yet, the text stays as authored until the first locale-change event
        // arrives.
        if (LocaleManager.instance != null)
        {
            OnLocaleChanged(LocaleManager.instance.currentLocale);
        }
    }

    private void OnDisable()
    {
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    /// <summary>
    /// Calls WrapTextMesh.Wrap when that component is present. For a TextMesh it also switches
    /// between bold and normal style according to LocaleManager.isBoldTextRequired; an
    /// EasyFontTextMesh gets no style change here.
    /// </summary>
    public void Wraptext()
    {
        if (this.GetComponent<WrapTextMesh>() != null)
        {
            this.GetComponent<WrapTextMesh>().Wrap();
        }

        if (isTextMesh)
        {
            if (LocaleManager.isBoldTextRequired)
            {
                this.GetComponent<TextMesh>().fontStyle = FontStyle.Bold;
            }
            else
            {
                this.GetComponent<TextMesh>().fontStyle = FontStyle.Normal;
            }
        }
    }

    /// <summary>
    /// Each public setter below only dispatches on isTextMesh; lookup, replacement and sizing all
    /// happen in the per-component variants.
    /// </summary>
    public void SetLocaleTextID(string _txtID)
    {
        if (isTextMesh)
        {
            SetLocaleTextID_TextMesh(_txtID);
        }
        else
        {
            SetLocaleTextID_EasyTextMesh(_txtID);
        }
    }

    /// <summary>
    /// Replaces every occurrence of one key after lookup. The key must be non-null and non-empty,
    /// because string.Contains throws on null and string.Replace throws on an empty old value.
    /// </summary>
    public void SetLocaleFormattedTextID(string _txtID, string _replaceKey, string _replaceValue)
    {
        if (isTextMesh)
        {
            SetLocaleFormattedTextID_TextMesh(_txtID, _replaceKey, _replaceValue);
        }
        else
        {
            SetLocaleFormattedTextID_EasyTextMesh(_txtID, _replaceKey, _replaceValue);
        }
    }

    /// <summary>
    /// Pairs are applied in list order, so a later key can match text inserted by an earlier
    /// replacement value.
    /// </summary>
    public void SetLocaleFormattedTextID(string _txtID, List<TextFormation> _textformation)
    {
        if (isTextMesh)
        {
            SetLocaleFormattedTextID_TextMesh(_txtID, _textformation);
        }
        else
        {
            SetLocaleFormattedTextID_EasyTextMesh(_txtID, _textformation);
        }
    }

    /// <summary>
    /// The caller supplies the text itself. No id is passed on, so the variants apply only the
    /// locale percentage and no ScaleFactor.
    /// </summary>
    public void SetLocaleString(string _localeString)
    {
        if (isTextMesh)
        {
            SetLocaleString_TextMesh(_localeString);
        }
        else
        {
            SetLocaleString_EasyTextMesh(_localeString);
        }
    }

    public void SetLocaleFormattedString(string _localeString, string _replaceKey, string _replaceValue)
    {
        if (isTextMesh)
        {
            SetLocaleFormattedString_TextMesh(_localeString, _replaceKey, _replaceValue);
        }
        else
        {
            SetLocaleFormattedString_EasyTextMesh(_localeString, _replaceKey, _replaceValue);
        }
    }

    public void SetLocaleFormattedString(string _localeString, List<TextFormation> _textformation)
    {
        if (isTextMesh)
        {
            SetLocaleFormattedString_TextMesh(_localeString, _textformation);
        }
        else
        {
            SetLocaleFormattedString_EasyTextMesh(_localeString, _textformation);
        }
    }

    /// <summary>
    /// The locale argument is ignored; the stored TxtID is re-read against whatever document the
    /// manager holds now.
    /// </summary>
    private void OnLocaleChanged(LocaleManager.Locales locale) { SetLocaleTextID(TxtID); }

    /// <summary>
    /// Besides returning the text, this sets TxtID, so later locale changes re-apply this id to the
    /// component. Returns null for an empty id, a missing element, or an element with empty text.
    /// </summary>
    public string GetLocaleString(string _txtID)
    {
        TxtID = _txtID;
        if (_txtID != string.Empty)
        {
            // Linear scan over every "string" element, taking the first match. Any such element
            // without a name attribute makes .Value throw, so all of them need one.
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                return _locaetxt.Value;
            }
        }

        return null;
    }

    public void SetLocaleTextID_TextMesh(string _txtID)
    {
        TxtID = _txtID;
        TextMesh tMesh = this.GetComponent<TextMesh>();
        // Clearing first means an empty id or a failed lookup leaves the mesh blank rather than
        // showing the previous string.
        tMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                tMesh.text = _locaetxt.Value;
                textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);

                // Worked example: base 40 with a locale scale of 120 gives 40f * 120 / 100 = 48,
                // then the int cast. A ScaleFactor of 0.9 below makes 43.2, which rounds to 43.
                tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

                // Every matched string element must carry a ScaleFactor attribute, or this throws.
                // It is read with a dot as the decimal separator, whatever the device's culture.
                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
            }
            // Runs even when the lookup failed, so wrapping and bold/normal style are still
            // applied to the cleared text.
            Wraptext();
        }
    }

    public void SetLocaleFormattedTextID_TextMesh(string _txtID, string _replaceKey, string _replaceValue)
    {
        TxtID = _txtID;
        TextMesh tMesh = this.GetComponent<TextMesh>();
        tMesh.text = string.Empty;

        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                string locatext = _locaetxt.Value;

                // The Contains check only skips work; Replace alone would give the same text,
                // since it swaps all occurrences.
                if (locatext.Contains(_replaceKey))
                {
                    locatext = locatext.Replace(_replaceKey, _replaceValue);
                }

                tMesh.text = locatext;

                textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);
                tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
                // Unlike the plain id variant, wrapping and style run only after a successful
                // lookup, so an empty id or a failed lookup leaves the mesh blank and unstyled.
                Wraptext();
            }
        }
    }

    public void SetLocaleFormattedTextID_TextMesh(string _txtID, List<TextFormation> _textformation)
    {
        TextMesh tMesh = this.GetComponent<TextMesh>();
        tMesh.text = string.Empty;
        TxtID = _txtID;
        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();

            // This overload checks only for a missing element, not for empty text. An empty
            // element is still shown, sized, and must still carry ScaleFactor.
            if (_locaetxt != null)
            {
                string locatext = _locaetxt.Value;
                // A null list throws here once an element is found.
                foreach (TextFormation _txtFormation in _textformation)
                {
                    if (locatext.Contains(_txtFormation.Key))
                    {
                        locatext = locatext.Replace(_txtFormation.Key, _txtFormation.Value);
                    }
                }

                tMesh.text = locatext;

                textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);
                tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
                Wraptext();
            }
        }
    }

    public void SetLocaleTextID_EasyTextMesh(string _txtID)
    {
        TxtID = _txtID;

        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        // The renderer is hidden first and shown again only after a successful lookup. An empty
        // id, a missing element or empty text leaves the object invisible, still holding its
        // previous Text.
        eTextMesh.GetComponent<Renderer>().enabled = false;

        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();

            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                eTextMesh.Text = _locaetxt.Value;
                textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);

                // EasyFontTextMesh.Size is a float and nothing rounds it. For example, base 40,
                // scale 120 and ScaleFactor 0.9 give 48, then 43.2, and 43.2 is kept.
                eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
                eTextMesh.GetComponent<Renderer>().enabled = true;

                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);

                eTextMesh.Size = eTextMesh.Size * scale;

                // Only this EasyFontTextMesh variant wraps. The formatted EasyFontTextMesh
                // variants never call Wrap or Wraptext.
                if (this.GetComponent<WrapTextMesh>() != null)
                {
                    this.GetComponent<WrapTextMesh>().Wrap();
                }
            }
        }
    }

    public void SetLocaleFormattedTextID_EasyTextMesh(string _txtID, string _replaceKey, string _replaceValue)
    {
        TxtID = _txtID;
        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        eTextMesh.GetComponent<Renderer>().enabled = false;

        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();

            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                string locatext = _locaetxt.Value;

                if (locatext.Contains(_replaceKey))
                {
                    locatext = locatext.Replace(_replaceKey, _replaceValue);
                }

                eTextMesh.Text = locatext;

                // Same base-size rule as the TextMesh path: the first non-zero size seen is kept
                // for all later scaling.
                textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);
                eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
                eTextMesh.GetComponent<Renderer>().enabled = true;

                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                eTextMesh.Size = eTextMesh.Size * scale;
            }
        }
    }

    public void SetLocaleFormattedTextID_EasyTextMesh(string _txtID, List<TextFormation> _textformation)
    {
        TxtID = _txtID;
        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        eTextMesh.GetComponent<Renderer>().enabled = false;

        if (TxtID != string.Empty)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == TxtID select txt).FirstOrDefault();

            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                string locatext = _locaetxt.Value;
                foreach (TextFormation _txtFormation in _textformation)
                {
                    if (locatext.Contains(_txtFormation.Key))
                    {
                        locatext = locatext.Replace(_txtFormation.Key, _txtFormation.Value);
                    }
                }

                eTextMesh.Text = locatext;
                textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);

                eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
                eTextMesh.GetComponent<Renderer>().enabled = true;

                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                eTextMesh.Size = eTextMesh.Size * scale;
            }
        }
    }

    /// <summary>
    /// Shows the given text as is and leaves TxtID unchanged. The optional id serves only to fetch
    /// a ScaleFactor, and an empty id means the size gets the locale percentage alone.
    /// </summary>
    public void SetLocaleString_TextMesh(string _localeString, string _txtID = "")
    {
        TextMesh tMesh = this.GetComponent<TextMesh>();
        tMesh.text = string.Empty;
        tMesh.text = _localeString;

        textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);
        tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

        // A null id throws here; the default empty string skips the ScaleFactor step.
        if (_txtID.Length > 0)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
            // A missing or empty element is not an error here: the size simply keeps the
            // locale-percentage result.
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
            }
        }
        // Wrapping and style always run on this path, whether or not a ScaleFactor was found.
        Wraptext();
    }

    public void SetLocaleFormattedString_TextMesh(string _localeString, string _replaceKey, string _replaceValue, string _txtID = "")
    {
        TextMesh tMesh = this.GetComponent<TextMesh>();
        tMesh.text = string.Empty;

        string locatext = _localeString;

        // Replacement works on the caller's string, not on the document, so the same key rules as
        // the id-based variant apply.
        if (locatext.Contains(_replaceKey))
        {
            locatext = locatext.Replace(_replaceKey, _replaceValue);
        }

        tMesh.text = locatext;

        textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);
        tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

        // The size is already set from the locale percentage before this point, so ScaleFactor
        // multiplies that value, not the base size.
        if (_txtID.Length > 0)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
            }
        }
        Wraptext();
    }

    public void SetLocaleFormattedString_TextMesh(string _localeString, List<TextFormation> _textformation, string _txtID = "")
    {
        TextMesh tMesh = this.GetComponent<TextMesh>();
        tMesh.text = string.Empty;

        string locatext = _localeString;

        // Pairs run in list order, each replacing all occurrences of its key in the text built so
        // far.
        foreach (TextFormation _txtFormation in _textformation)
        {
            if (locatext.Contains(_txtFormation.Key))
            {
                locatext = locatext.Replace(_txtFormation.Key, _txtFormation.Value);
            }
        }

        tMesh.text = locatext;

        textFontSize = ((textFontSize == 0) ? tMesh.fontSize : textFontSize);
        tMesh.fontSize = ((int)(textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100));

        if (_txtID.Length > 0)
        {
            XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
            if (_locaetxt != null && _locaetxt.Value != string.Empty)
            {
                var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                tMesh.fontSize = Mathf.RoundToInt(tMesh.fontSize * scale);
            }
        }
        // Wraps the replaced text, so any line breaking sees the final content.
        Wraptext();
    }

    public void SetLocaleString_EasyTextMesh(string _localeString, string _txtID = "")
    {
        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        // Hidden until text is assigned, so a null string leaves the object invisible with its old
        // Text.
        eTextMesh.GetComponent<MeshRenderer>().enabled = false;

        // Only null is rejected; an empty string is still shown, sized and made visible.
        if (_localeString != null)
        {
            eTextMesh.Text = _localeString;

            textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);
            eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
            eTextMesh.GetComponent<Renderer>().enabled = true;

            // ScaleFactor is applied only for a non-empty id whose element exists with non-empty
            // text.
            if (_txtID.Length > 0)
            {
                XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
                if (_locaetxt != null && _locaetxt.Value != string.Empty)
                {
                    var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    eTextMesh.Size = eTextMesh.Size * scale;
                }
            }
        }
    }

    public void SetLocaleFormattedString_EasyTextMesh(string _localeString, string _replaceKey, string _replaceValue, string _txtID = "")
    {
        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        eTextMesh.GetComponent<MeshRenderer>().enabled = false;

        // Guards the replacement too: a null string skips both replacement and display.
        if (_localeString != null)
        {
            string locatext = _localeString;

            // A null or empty key throws here or in Replace, as in the other single-key variants.
            if (locatext.Contains(_replaceKey))
            {
                locatext = locatext.Replace(_replaceKey, _replaceValue);
            }

            eTextMesh.Text = locatext;

            textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);
            eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
            eTextMesh.GetComponent<Renderer>().enabled = true;

            // Sizing order matches the other EasyFontTextMesh variants: locale percentage first,
            // then the element's ScaleFactor on the float size.
            if (_txtID.Length > 0)
            {
                XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
                if (_locaetxt != null && _locaetxt.Value != string.Empty)
                {
                    var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    eTextMesh.Size = eTextMesh.Size * scale;
                }
            }
        }
    }

    public void SetLocaleFormattedString_EasyTextMesh(string _localeString, List<TextFormation> _textformation, string _txtID = "")
    {
        EasyFontTextMesh eTextMesh = this.GetComponent<EasyFontTextMesh>();
        // Same hide-then-show pattern as the other EasyFontTextMesh setters; a null string keeps
        // the object hidden.
        eTextMesh.GetComponent<Renderer>().enabled = false;

        if (_localeString != null)
        {
            string locatext = _localeString;
            // A null list throws here when the string is not null.
            foreach (TextFormation _txtFormation in _textformation)
            {
                if (locatext.Contains(_txtFormation.Key))
                {
                    locatext = locatext.Replace(_txtFormation.Key, _txtFormation.Value);
                }
            }

            eTextMesh.Text = locatext;

            textFontSize = ((textFontSize == 0) ? eTextMesh.Size : textFontSize);
            eTextMesh.Size = textFontSize * (int)LocaleManager.instance.currentLocaleScale / 100;
            eTextMesh.GetComponent<Renderer>().enabled = true;

            // No wrapping follows on this path, unlike the TextMesh formatted variant.
            if (_txtID.Length > 0)
            {
                XElement _locaetxt = (from txt in LocaleManager.instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
                if (_locaetxt != null && _locaetxt.Value != string.Empty)
                {
                    // ScaleFactor is always parsed with a dot as the decimal separator, the same
                    // as every other lookup in this class.
                    var scale = float.Parse(_locaetxt.Attribute("ScaleFactor").Value, CultureInfo.InvariantCulture);
                    eTextMesh.Size = eTextMesh.Size * scale;
                }
            }
        }
    }
}
