/*
 * Builds one machine item for each configured machine entry that has a matching definition and
 * lays the items out in two staggered rows. It scrolls its parent draggable panel to an item by
 * centring it, nudging it into view or returning to the start. Items are built on the first
 * OnScrollToMachine call, which also records the starting position used by the Beginning mode.
 * Neighbour lookups and scroll direction follow the build order of items and skip items that are
 * not available.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIMachineGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public GameObject machineItemPrefab;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
	public Arrangement arrangement;
    /// <summary>
    /// Inspector toggle: Update runs Reposition once and clears it, and with ExecuteInEditMode this
    /// also works in the editor.
    /// </summary>
    public bool refreshNow = false;

    private Transform thisTransform;
	private bool initialized = false;
	/// <summary>
	/// Never changed here, so inactive children are always left out of the layout.
	/// </summary>
	private bool hideInactive = true;
	private Vector3 beginning = Vector3.zero;
    private BetterList<UIMachineItem> items = new BetterList<UIMachineItem>();

    private void Awake()
    {
        thisTransform = transform;
        GameManager.OnMachineUnlocked += OnMachineUnlocked;
    }

    private void OnDestroy()
    {
        GameManager.OnMachineUnlocked -= OnMachineUnlocked;
    }

    /// <summary>
    /// Item order follows the config's entries, not the definitions list. Entries with no matching
    /// MachineDef are skipped, and since names use the entry index, a skip leaves a gap such as
    /// Item00 followed by Item02.
    /// </summary>
    private void BuildItems()
    {
        UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        UIPanel panel = draggablePanel.GetComponent<UIPanel>();
        UIMachineSelectPanel machineSelectPanel = NGUITools.FindInParents<UIMachineSelectPanel>(gameObject);
        List<MachineDef> machineDefs = GameManager.GetMachineManager().GetMachineDefs();

        // Turned off so the panel picks up the positions of widgets added and moved after this
        // point.
        panel.widgetsAreStatic = false;

        SBSchema.MachineSelectConfig machineSelectConfig = GameManager.GetGDK().Config.GameSettings.GetMachineSelectConfig();

        List<SBSchema.MachineEntry> machines = machineSelectConfig.MachineEntries;
        for (int i = 0; i < machines.Count; i++)
        {
            MachineId machineId = machines[i].Machine;
            int index = machineDefs.FindIndex(m => m.machineId == machineId);

            if (index == -1)
            {
                continue;
            }

            GameObject go = Instantiate(machineItemPrefab) as GameObject;
            if (go != null)
            {
                // Two-digit names keep name order equal to index order for up to 100 entries,
                // which is what SortMachines compares.
                go.name = "Item" + i.ToString("D2");
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;

                UIDragPanelContents dragContents = go.GetComponent<UIDragPanelContents>();
                if (dragContents != null)
                {
                    dragContents.draggablePanel = draggablePanel;
                }

                UIMachineItem item = go.GetComponent<UIMachineItem>();
                if (item != null)
                {
                    item.Init(machineDefs[index], machineSelectPanel, machineId, machines[i].Badge);
                    items.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Secret items switch to their normal icon once the GDK reports that the secret machine is not
    /// available for purchase.
    /// </summary>
    public void RefreshIcons()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].IsSecret() && !GameManager.GetGDK().SecretMachineIsAvailableForPurchase())
			{
				items[i].UnlockSecretMachine();
            }
        }
    }

	private void OnMachineUnlocked(string machineCommodityKey)
	{
		RefreshIcons();
	}

	public void OnScrollToMachine(MachineId machineId, ScrollMode scrollMode)
	{
		// Items are built the first time a scroll is asked for, not in Awake; the panel's position
		// then is the grid's beginning.
		if (!initialized)
		{
			BuildItems();
			Reposition();
			initialized = true;
			beginning = NGUITools.FindInParents<UIDraggablePanel>(gameObject).transform.localPosition;
		}

		// Linear search by id; an id with no item does nothing in any scroll mode, including
		// Beginning.
		UIMachineItem machineItem = null;
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].GetMachineId() == machineId)
			{
				machineItem = items[i];
				break;
			}
		}
		if (machineItem != null)
		{
			if (scrollMode == ScrollMode.Centering)
			{
				ScrollToMachine(machineItem.transform);
			}
			else if (scrollMode == ScrollMode.EnsureVisible)
			{
				EnsureVisible(machineItem.transform);
			}
			else if (scrollMode == ScrollMode.Beginning)
			{
				// Springs the panel back to the position recorded when the items were built.
				SpringPanel.Begin(NGUITools.FindInParents<UIDraggablePanel>(gameObject).gameObject, beginning, 8f);
			}
		}
	}

    /// <summary>
    /// Equal or Unselected ids give Forward. indexLast becomes the last available item, or the last
    /// item if none is available. Going from it to the first item counts as Forward and from the
    /// first to it as Backwards, so wrapping keeps the visual direction. Otherwise positions are
    /// compared, so going from 2 to 5 is Forward. An id that is not found stays at -1, so an
    /// unknown next with a known last gives Backwards.
    /// </summary>
    public ScrollDir GetScrollDirection(MachineId last, MachineId next)
    {
        if (last == MachineId.Unselected || next == MachineId.Unselected || last == next)
        {
            return ScrollDir.Forward;
        }

        int fromIndex = -1, toIndex = -1, indexLast = items.size - 1;
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetMachineId() == last)
            {
                fromIndex = i;
            }
            else if (items[i].GetMachineId() == next)
            {
                toIndex = i;
            }

            if (items[i].IsAvailable())
            {
                indexLast = i;
            }
        }

		// handle the case where the arrangement is reversed (coming soon items are placed first)
        if (toIndex == 0 && fromIndex == indexLast)
        {
            return ScrollDir.Forward;
        }
        else if (toIndex == indexLast && fromIndex == 0)
        {
            return ScrollDir.Backwards;
        }

        if (toIndex > fromIndex)
        {
            return ScrollDir.Forward;
        }

        return ScrollDir.Backwards;
    }

    /// <summary>
    /// Steps back from last, wrapping from index 0 to the end, until an available item is found. If
    /// last is not found, the search starts at the final item. Requires a non-empty list with at
    /// least one available item. Example: with five items, last at 0 and item 4 unavailable, the
    /// search skips 4 and returns item 3.
    /// </summary>
    public MachineId GetPrevMachine(MachineId last)
    {
        int index = -1, last_index = -1;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetMachineId() == last)
            {
                last_index = i;
                break;
            }
        }

        index = last_index - 1 < 0 ? items.size - 1 : last_index - 1;
        while (!items[index].IsAvailable())
        {
            int idx = index;
            index = idx - 1 < 0 ? items.size - 1 : idx - 1;
        }

        return items[index].GetMachineId();
    }

    /// <summary>
    /// Same search run forward, wrapping to 0. An unknown last starts at index 0. With four items,
    /// last at 3 and item 0 unavailable, it returns item 1.
    /// </summary>
    public MachineId GetNextMachine(MachineId last)
    {
        int index = -1, last_index = -1;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].GetMachineId() == last)
            {
                last_index = i;
                break;
            }
        }

        index = last_index + 1 >= items.size ? 0 : last_index + 1;

        while (!items[index].IsAvailable())
        {
            int idx = index;
            index = idx + 1 >= items.size ? 0 : idx + 1;
        }

        return items[index].GetMachineId();
    }

    private void Update()
    {
        if (refreshNow)
        {
            refreshNow = false;
            Reposition();
        }
    }

    public static int SortMachines(Transform a, Transform b)
    {
        return string.Compare(a.name, b.name);
    }

    /// <summary>
    /// Zigzag layout: each placed child moves half a cell right, and each child keeps its z. With
    /// cellWidth 200 the x values are 0, 100, 200, and so on. The row comes from the child index i:
    /// even children sit at y 0 and odd ones at -cellHeight. x counts only the children that were
    /// placed.
    /// </summary>
    public void Reposition()
    {
        int x = 0;
        List<Transform> children = new List<Transform>();

        for (int i = 0; i < thisTransform.childCount; ++i)
        {
            Transform transformForChild = thisTransform.GetChild(i);
            if (transformForChild)
            {
                if (!hideInactive || NGUITools.GetActive(transformForChild.gameObject))
                {
                    children.Add(transformForChild);
                }
            }
        }

        for (int i = 0; i < thisTransform.childCount; ++i)
        {
            Transform trans = thisTransform.GetChild(i);

            if (!NGUITools.GetActive(trans.gameObject) && hideInactive)
            {
                continue;
            }

            float depth = trans.localPosition.z;

            float row1_offset = ((i & 1) == 0) ? cellHeight : 0;
            float xStep = (cellWidth * 0.5f);

            trans.localPosition = new Vector3(xStep * x, -cellHeight + row1_offset, depth);

            ++x;
        }
    }

    /// <summary>
    /// Takes the centre of the panel's clip area in world space and converts it and the item into
    /// the panel's local space. It then springs the panel by the difference so the item lands on
    /// that centre. Axes the draggable panel cannot move along (scale 0) get no offset. Momentum is
    /// cleared first so a drag in progress does not carry the panel past the target.
    /// </summary>
    private void ScrollToMachine(Transform machineItem)
    {
        UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (draggablePanel.panel == null)
        {
            return;
        }

        Vector4 clip = draggablePanel.panel.clipRange;
        Transform trans = draggablePanel.panel.cachedTransform;
        Vector3 center = trans.localPosition;
        center.x += clip.x;
        center.y += clip.y;
        center = trans.parent.TransformPoint(center);

        draggablePanel.currentMomentum = Vector3.zero;

        if (machineItem != null)
        {
            Vector3 itemPos = trans.InverseTransformPoint(machineItem.position);
            Vector3 centerPos = trans.InverseTransformPoint(center);
            Vector3 offset = itemPos - centerPos;

            if (draggablePanel.scale.x == 0f)
            {
                offset.x = 0f;
            }

            if (draggablePanel.scale.y == 0f)
            {
                offset.y = 0f;
            }

            if (draggablePanel.scale.z == 0f)
            {
                offset.z = 0f;
            }

            Vector3 destination = trans.localPosition - offset;
            SpringPanel.Begin(draggablePanel.gameObject, destination, 8f);
        }
    }

    /// <summary>
    /// Treats the item as 240 units wide, 120 on each side of its centre in panel space, and tests
    /// both edges against the panel's clip area. If only the right edge shows, the panel moves
    /// along trans.right by 120 plus the gap from the screen's left edge to the item's centre. The
    /// opposite case uses the screen's right edge. If neither edge shows it falls back to centring,
    /// and if both show nothing moves.
    /// </summary>
    private void EnsureVisible(Transform machineItem)
    {
        UIDraggablePanel draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (draggablePanel.panel == null)
        {
            return;
        }

        Transform trans = draggablePanel.panel.cachedTransform;
        Vector3 center = trans.InverseTransformPoint(machineItem.position);

        Vector3 leftEdgeVertex = (center + (-trans.right * 120f));
        Vector3 rightEdgeVertex = (center + trans.right * 120f);
        bool leftEdgeIsVisible = draggablePanel.panel.IsVisible(trans.TransformPoint(leftEdgeVertex));
        bool rightEdgeIsVisible = draggablePanel.panel.IsVisible(trans.TransformPoint(rightEdgeVertex));

        if (!leftEdgeIsVisible && rightEdgeIsVisible)
        {
            // How far have we scrolled so far
            Vector3 screenPosition = UICamera.currentCamera.ScreenToWorldPoint(Vector3.zero);
            Vector3 relativePositionOfScreen = trans.InverseTransformPoint(screenPosition);
            float currentScrollDistance = (relativePositionOfScreen.x - center.x);
            float distToMoveInLocalSpace = 120f + currentScrollDistance;

            SpringPanel.Begin(draggablePanel.gameObject, trans.localPosition + trans.right * distToMoveInLocalSpace, 8f);
        }
        else if (!rightEdgeIsVisible && leftEdgeIsVisible)
        {
            Vector3 screenPosition = UICamera.currentCamera.ScreenToWorldPoint(Vector3.right * Screen.width);
            Vector3 relativePositionOfScreen = trans.InverseTransformPoint(screenPosition);
            float currentScrollDistance = (center.x - relativePositionOfScreen.x);
            float distToMoveInLocalSpace = 120f + currentScrollDistance;

            SpringPanel.Begin(draggablePanel.gameObject, trans.localPosition - trans.right * distToMoveInLocalSpace, 8f);
        }
        else if (!leftEdgeIsVisible && !rightEdgeIsVisible)
        {
            ScrollToMachine(machineItem);
        }
    }
}
