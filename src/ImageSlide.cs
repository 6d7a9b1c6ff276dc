/*
 * Pages through a list of strings shown in one Text, with an optional counter such as 2 / 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSlide : MonoBehaviour {

    public string[] dispSprite;
    public Text screenImage;
    public Text pageLabel;

    int currentPage;

    // Use this for initialization
    void Start ()
    {
        currentPage = 0;
        SetScreenImage();
    }

    /// <summary>
    /// dispSprite needs at least one entry, since page 0 is read in Start. pageLabel may be left
    /// unset.
    /// </summary>
    void SetScreenImage()
    {
        screenImage.text = dispSprite[currentPage];
        if(pageLabel != null)
        {
            pageLabel.text = (currentPage + 1)+" / "+ dispSprite.Length;
        }
    }

    /// <summary>
    /// Paging stops at either end without a sound; the sound plays only when the page changes.
    /// </summary>
    public void ToNextPage()
    {
        if(currentPage >= dispSprite.Length - 1)
        {
            return;
        }
        currentPage++;
        SetScreenImage();

        Sound.PlaySe("parts");
    }

    public void ToPreviousPage()
    {
        if (currentPage <= 0)
        {
            return;
        }
        currentPage--;
        SetScreenImage();

        Sound.PlaySe("parts");

    }
}
