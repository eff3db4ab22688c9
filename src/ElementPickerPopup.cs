using UnityEngine;
using UnityEngine.UI;

public class ElementPickerPopup : PopupView
{
    [SerializeField]
    ScrollRect scrollRect;

    [SerializeField]
    Transform list;

    [SerializeField]
    LayoutElement scrollPage;


    [SerializeField]
    GameObject example;

    LayoutElement[] pages;

    void Awake()
    {
        this.pages = this.list.GetComponentsInChildren<LayoutElement>();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Initialize(GameObject[] elementsToAdd)
    {

        // Four elements per page, so 9 elements need 3 pages.
        int totalNeededPages = Mathf.CeilToInt(elementsToAdd.Length / 4F);

        // Keeps the first page and destroys the rest, and Destroy takes effect only at the end of
        // the frame; each is taken out of the list at once so the refresh below leaves it out.
        for (int i = 1; i < this.pages.Length; i++)
        {
            this.pages[i].transform.SetParent(null);
            Destroy(this.pages[i].gameObject);
        }
        LayoutElement page = null;
        int count = 0;
        for (int i = 0; i < totalNeededPages; i++)
        {
            if (page == null)
            {
                if (i == 0 && i < this.pages.Length)
                {
                    page = this.pages[i];
                }
                else
                {
                    page = Instantiate(this.scrollPage);
                    page.transform.SetParent(this.list.transform, false);
                }
            }

            // Moves the next four elements onto the page's grid. The page is then dropped so the
            // next pass creates a new one.
            for (int j = count; j < count + 4; j++)
            {
                if (j < elementsToAdd.Length)
                {
                    elementsToAdd[j].transform.SetParent(page.GetComponentInChildren<GridLayoutGroup>().transform, false);
                }
                else
                {
                    page = null;
                    break;
                }
            }
            page = null;
            count += 4;

            // Ends once the count reaches the list's length; otherwise the page count ends the loop.
            if (count == elementsToAdd.Length)
            {
                break;
            }
        }
        // Refreshed so the next call sees the pages now in the list.
        this.pages = this.list.GetComponentsInChildren<LayoutElement>();
    }
}
