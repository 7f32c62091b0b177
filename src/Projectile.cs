using UnityEngine;

/// <summary>
/// Bullets and launcher grenades come from the pools and go back to them; thrown grenades are networked
/// objects. Every client moves its own copy; only the copy of the shooter's client deals damage.
/// </summary>
public class Projectile : MonoBehaviour {
	public float damage;
	[HideInInspector]
	public float dropOffRate;
	[SerializeField] Gun.ProjectileType type;
	[SerializeField] float fuseTime = 3f;
	[SerializeField] float radius = 10f;
	[SerializeField] LayerMask hitLayers;

	Player owner;
	Vector3 startPos;
	float timer;
	Rigidbody rb;
	PhotonView pV;

	void OnEnable() {
		rb = GetComponent<Rigidbody>();
		pV = GetComponent<PhotonView>();
		timer = fuseTime;
	}

	public void SetOwner(Player _owner) {
		owner = _owner;
		startPos = transform.position;
	}

	bool IsMine() { return owner != null && NetworkManager.AmOwner(owner.pV); }

	void Update() {
		timer -= Time.deltaTime;
		if (timer > 0f) return;
		if (type == Gun.ProjectileType.Bullet) Finish();
		else Explode();
	}

	// Bullets and thump grenades look along their next step, as fast ones would pass through thin colliders.
	void FixedUpdate() {
		RaycastHit hit;
		if (type == Gun.ProjectileType.Grenade || !Physics.Raycast(transform.position, rb.velocity, out hit, rb.velocity.magnitude * Time.deltaTime, hitLayers)) return;
		if (owner != null && hit.collider.gameObject == owner.gameObject) return;
		transform.position = hit.point;
		if (type == Gun.ProjectileType.ThumpNade) { Explode(); return; }
		float dmg = Mathf.Clamp(damage - dropOffRate * Vector3.Distance(startPos, hit.point), 0f, damage);
		Player player = hit.collider.GetComponent<Player>();
		if (player != null) {
			player.CreateBlood(hit.point, hit.normal);
			if (IsMine()) player.RPC_Hit(dmg, hit.point, rb.velocity.normalized, true, (int)Player.DeathType.Default, false, owner);
		}
		else {
			GameMaster.CreateBulletHit(transform, hit);
			if (IsMine() && hit.collider.GetComponent<DestructableObject>() != null) hit.collider.GetComponent<DestructableObject>().Hit(dmg);
		}
		Finish();
	}

	void Explode() {
		if (IsMine()) {
			foreach (string targetTag in new string[] { "Player", "Destructable" }) {
				foreach (GameObject target in GameObject.FindGameObjectsWithTag(targetTag)) {
					float dist = Vector3.Distance(target.transform.position, transform.position);
					if (dist > radius) continue;
					float dmg = damage * (1f - dist / radius);
					if (target.GetComponent<Player>() != null) target.GetComponent<Player>().RPC_Hit(dmg, transform.position, (target.transform.position - transform.position).normalized, false, (int)Player.DeathType.Explosion, false, owner);
					else if (target.GetComponent<DestructableObject>() != null) target.GetComponent<DestructableObject>().Hit(dmg);
				}
			}
		}
		Finish();
	}

	// Pooled projectiles have no PhotonView and go back to their pool; the thrower removes a thrown grenade.
	void Finish() {
		if (pV == null) { gameObject.SetActive(false); return; }
		enabled = false;
		if (NetworkManager.AmOwner(pV)) NetworkManager.DestroyObject(gameObject);
	}
}
