/*
 * Sets the font of the shared default hypertext style by language: kr and en use nanumgothic,
 * while jp, ch, tw and any other value use arial.
 */
using UnityEngine;
using Candlelight.UI;

public class addon_fontchanger : MonoBehaviour {
    public Font arial;
    public Font nanumgothic;

    public HyperTextStyles defaultStyle;
    public HyperTextStyles numberStyle;

    public void set_font(stringFormat.lang_type language_type) {
        
        switch (language_type) {
            case stringFormat.lang_type.kr:
            case stringFormat.lang_type.en:
                defaultStyle.Font = nanumgothic;
                break;
            case stringFormat.lang_type.jp:
            case stringFormat.lang_type.ch:
            case stringFormat.lang_type.tw:
            default:
                defaultStyle.Font = arial;
                break;
        }
    }

}
