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
        // the frame.
        for (int i = 1; i < this.pages.Length; i++)
        {
            Destroy(this.pages[i].gameObject);
        }
        LayoutElement page = default(LayoutElement);
        int count = 0;
        for (int i = 0; i < totalNeededPages; i++)
        {
            if (page == null)
            {
                if (i < this.pages.Length)
                {
                    page = this.pages[i];
                }
                else
                {
                    page = Instantiate(this.scrollPage);
                    page.transform.SetParent(this.list.transform, false);
                }
            }

            // Moves the next four elements onto the page's grid. When the list runs out, the page
            // is dropped so the next pass picks or creates a new one.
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


            // The count never changes, so this exit only happens when the list is empty.
            if (count == elementsToAdd.Length)
            {
                break;
            }
        }
        // Refreshed so the next call sees the pages now in the list.
        this.pages = this.list.GetComponentsInChildren<LayoutElement>();
    }
}
