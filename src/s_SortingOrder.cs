/*
 * On Awake, sets this object's Renderer sortingOrder to OrderInLayer, if a Renderer exists.
 */
using UnityEngine;

public class s_SortingOrder : MonoBehaviour {
    public int OrderInLayer;

    void Awake() {
        if (transform.GetComponent<Renderer>()!=null) {
            transform.GetComponent<Renderer>().sortingOrder = OrderInLayer;
        }
    }

}
