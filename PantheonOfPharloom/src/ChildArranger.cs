/*
 * Lays out every child of this object at equal steps along one local axis, either on request or
 * once at Start.
 */
using UnityEngine;

namespace PantheonOfPharloom;

public class ChildArranger : MonoBehaviour
{
    [SerializeField] public float spacing = 1f;
    [SerializeField] public bool arrangeOnStart = true;

    /// <summary>
    /// Children stack downward from the origin in sibling order. With spacing 1, three children
    /// land at y 0, -1 and -2.
    /// </summary>
    public void ArrangeChildrenVertical()
    {
        float acc = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = new Vector3(0, -acc, 0);
            acc += spacing;
        }
    }

    /// <summary>
    /// Children step leftward along negative x, at 0, -spacing, -2·spacing and so on.
    /// </summary>
    public void ArrangeChildrenHorizontal()
    {
        float acc = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = new Vector3(acc, 0, 0);
            acc -= spacing;
        }
    }

    void Start()
    {
        if (arrangeOnStart)
            ArrangeChildrenVertical();
    }
}
