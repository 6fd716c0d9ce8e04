/*
 * Builds a dropdown menu by cloning a hidden prototype row once per item definition and stacking
 * the clones downward. It then sizes the content and the menu panel to fit, and places the panel
 * at a given x. Clicking a row closes the menu, destroying the clones, and then runs that item's
 * action. While the pointer rests near the top or bottom edge of the viewport, Update scrolls the
 * list. Awake must run first, because it creates the item list that Present and Close use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class ToolbarMenu : MonoBehaviour
{
    public GameObject background;
    public RectTransform itemPrototype;
    public RectTransform bottomCap;
    public Sprite separator;

    /// <summary>
    /// Upper limit on the panel's height; content taller than this stays reachable by scrolling.
    /// </summary>
    public float maxHeight = 606;

    /// <summary>
    /// Change in normalized scroll position per second, so 2 crosses the whole 0–1 range in half a
    /// second.
    /// </summary>
    public float autoScrollSpeed = 2;

    /// <summary>
    /// Clones created by Present; Close destroys them and empties the list.
    /// </summary>
    List<GameObject> items;

    public class Item
    {
        public string text;
        public string shortcut;
        public Action action;

        public Item(string text, Action action = null)
        {
            this.text = text;
            this.action = action;
        }

        public Item(string text, string shortcut, Action action = null)
        {
            this.text = text;
            this.shortcut = shortcut;
            this.action = action;
        }
    }

    /// <summary>
    /// Hides the prototype so only clones appear, and keeps the menu hidden until Present.
    /// </summary>
    protected void Awake()
    {
        itemPrototype.gameObject.SetActive(false);

        items = new List<GameObject>();

        gameObject.SetActive(false);
    }

    public void Present(List<Item> itemDefs, float x)
    {
        float y = 0;
        float w = 50;

        foreach (Item def in itemDefs)
        {
            var itemObject = Instantiate(itemPrototype.gameObject, itemPrototype.transform.parent);
            itemObject.name = def.text;

            var itemXform = (RectTransform)itemObject.transform;
            itemXform.anchoredPosition = new Vector2(0, y);

            var itemButton = itemObject.GetComponent<Button>();
            var label = itemObject.transform.Find("Item Text").GetComponent<TextMeshProUGUI>();
            var shortcutLabel = itemObject.transform.Find("Shortcut").GetComponent<TextMeshProUGUI>();

            // A "-" entry becomes a non-clickable separator. Its disabled colour is copied from
            // the normal colour so it is not drawn greyed out.
            if (def.text == "-")
            {
                label.gameObject.SetActive(false);
                shortcutLabel.gameObject.SetActive(false);
                itemObject.GetComponent<Image>().sprite = separator;
                itemButton.interactable = false;

                var colors = itemButton.colors;
                colors.disabledColor = colors.normalColor;
                itemButton.colors = colors;
            }
            else
            {
                label.text = def.text;

                // adjust size
                label.ForceMeshUpdate();

                // Rows with a shortcut reserve 60 units of padding instead of 30. The width grows
                // to fit the widest row and never drops below 50.
                if (string.IsNullOrEmpty(def.shortcut))
                {
                    w = Mathf.Max(w, label.preferredWidth + 30);
                    shortcutLabel.text = null;
                }
                else
                {
                    shortcutLabel.text = "^" + def.shortcut;
                    w = Mathf.Max(w, label.preferredWidth + 60);
                }
            }

            itemObject.gameObject.SetActive(true);

            // The menu closes before the action runs.
            itemButton.onClick.AddListener(() =>
            {
                Debug.Log("You clicked: " + def.text);
                Close();
                def.action?.Invoke();
            });

            items.Add(itemObject);

            // Each row sits directly below the previous one, so y becomes the negative running
            // height.
            y -= itemXform.sizeDelta.y;
        }

        // For example, three 30-unit rows and a 10-unit cap give y = -100. The content is then 100
        // tall and the panel min(100, 606) = 100.
        bottomCap.anchoredPosition = new Vector2(0, y);
        y -= bottomCap.sizeDelta.y;

        var itemsXform = (RectTransform)itemPrototype.parent;
        itemsXform.sizeDelta = new Vector2(itemsXform.sizeDelta.x, -y);

        var menuXform = (RectTransform)transform;
        menuXform.anchoredPosition = new Vector2(x, menuXform.anchoredPosition.y);
        menuXform.sizeDelta = new Vector2(w, Mathf.Min(-y, maxHeight));

        background.SetActive(true);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        foreach (var item in items)
        {
            Destroy(item);
        }
        items.Clear();
        gameObject.SetActive(false);
        background.SetActive(false);
    }

    protected void Update()
    {
        // The rows' grandparent acts as the viewport. Nothing scrolls unless the mouse lies inside
        // it.
        var rt = (RectTransform)itemPrototype.parent.parent;

        Vector2 localPos;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, Input.mousePosition, Camera.main, out localPos)) return;

        if (!rt.rect.Contains(localPos)) return;

        float scroll = 0;
        // Within 25 units of the bottom edge the list scrolls down; within 25 units of the top it
        // scrolls up.
        if (localPos.y < rt.rect.yMin + 25)
        {
            scroll = -autoScrollSpeed;
        }
        else if (localPos.y > rt.rect.yMax - 25)
        {
            scroll = autoScrollSpeed;
        }
        if (scroll == 0) return;

        var scrollView = rt.GetComponentInParent<ScrollRect>();
        scrollView.verticalNormalizedPosition = Mathf.Clamp01(scrollView.verticalNormalizedPosition + scroll * Time.deltaTime);
    }
}
