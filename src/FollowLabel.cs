/*
 * Creates a Text label under the given canvas at startup, then every frame moves it to the screen
 * point of this object's world position, so the label tracks the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowLabel : MonoBehaviour
{
    [SerializeField] public RectTransform canvas;

    [SerializeField] public string objectName;
    [SerializeField] public string labelText;
    [SerializeField] public int fontSize;
    [SerializeField] public Font font;

    private RectTransform labelRect;

    // Start is called before the first frame update
    void Start()
    {
        // Update reads labelRect every frame, so it has to be set here before the first Update
        // runs.
        labelRect = CreateUI(objectName); 
        var text = labelRect.gameObject.AddComponent<Text>();
        text.text = labelText;
        text.fontSize = fontSize;
        text.font = font;
        // Overflow on both axes lets the text spill past the RectTransform's size instead of
        // wrapping or being cut off.
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        text.alignment = TextAnchor.MiddleCenter;
    }

    // Update is called once per frame
    void Update()
    {
        labelRect.transform.position = Camera.main.WorldToScreenPoint(transform.position);
    }

    public RectTransform CreateUI(string name = "UIObject")
    {
        var obj = new GameObject(name);
        var rect = obj.AddComponent<RectTransform>();
        rect.SetParent(canvas);
        return rect;
    }
}
