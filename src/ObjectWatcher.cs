using UnityEngine;

/*Class attached to pooled bullet holes
    which checks to see if its assigned parent object still exists.
    If it doesn't exist, bullet hole is moved back to the object pool.
*/
public class ObjectWatcher : MonoBehaviour {

    [SerializeField]
    GameObject target;//our target, parent object that bullet hole was applied to.
    [SerializeField]
    bool pooled;//Are we chill in the pool and do not rendering?

	// Update is called once per frame
	void LateUpdate () {

        // A destroyed target compares equal to null. Hiding the hole makes it inactive, which
        // ObjectPool treats as free for reuse.
        if (target == null)
        {
            gameObject.SetActive(false);
        }
        else if (target.GetComponent<DestructableObject>() && target.GetComponent<DestructableObject>().destroyed)
        {
            gameObject.SetActive(false);
        }
		
	}
    /// <summary>
    /// Must be set on each reuse, or the hole keeps watching its previous target.
    /// </summary>
    public void SetTarget(GameObject _target)
    {
        target = _target;
    }
    public void SetPooled(bool value)
    {
        pooled = value;
    }
}
