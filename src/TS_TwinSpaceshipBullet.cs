/*
 * Friendly bullet that moves by velocity each frame. Its speed and damage are scaled by the bullet
 * speed and damage upgrades, each level adding 10%, so level 5 gives 1.5×. Both multipliers are
 * read once, when the bullet awakes.
 */
using UnityEngine;

public class TS_TwinSpaceshipBullet : TS_BaseBullet {

	public Vector3	velocity ;

	float			upgradeVelocityMultiplier ;
	float			bulletDamageMultiplier ;
	protected override void internalAwake () {
		MainController 	mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		upgradeVelocityMultiplier = 1f + mainController.twinStrikeView.GetBulletSpeedUpgrade ( ) / 10f ;

		bulletDamageMultiplier = 1f + mainController.twinStrikeView.GetBulletDamageUpgrade ( ) / 10f ;	
	}

	protected override void internalUpdate () {
		this.transform.position += velocity * Time.deltaTime * upgradeVelocityMultiplier;
	}

	public override float GetDamage( ){ return baseDamage * bulletDamageMultiplier ;}
}
