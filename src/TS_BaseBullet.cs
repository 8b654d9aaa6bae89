/*
 * Base projectile. On Awake it builds its model, turned 90° about x, and its attached effects
 * under its own transform, then calls the subclass hook. Each frame it runs the subclass update,
 * which does any movement, and destroys itself once z leaves the range -5 to 15.
 */
using UnityEngine;

public class TS_BaseBullet : MonoBehaviour {

	public GameObject	modelPrefab;
	public RuntimeAnimatorController	modelAnimatorPrefab;
	public GameObject[]	attachedFXPrefab;

	public float		baseDamage;


	private GameObject	model;

	protected virtual void internalUpdate () { }
	protected virtual void internalAwake () {}
	public virtual float GetDamage(){ return baseDamage ;}

	void Awake () {

		model = SharedFunctions.AttachPrefab (this.transform, modelPrefab ) ;
		model.transform.localRotation = Quaternion.Euler (	90f, 0f, 0f ) ;

		if ( model.GetComponent<Animator>() != null )
			model.GetComponent<Animator>().runtimeAnimatorController = modelAnimatorPrefab ;

		foreach ( GameObject attachedFX in attachedFXPrefab )
			SharedFunctions.AttachPrefab (this.transform, attachedFX ) ;


		// Runs after the model and effects exist, so overrides can use them.
		internalAwake () ;
	}

	// Update is called once per frame
	void Update () {
		internalUpdate () ;
		if ( this.transform.position.z <= -5f || this.transform.position.z >= 15f )
			GameObject.Destroy ( this.gameObject ) ;
	}
}
