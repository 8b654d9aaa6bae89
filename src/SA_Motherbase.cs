/*
 * Base building whose model reflects the shared energy. Each frame, the ratio of available to
 * maximum energy sets the Idle animation speed and the progress bar offset, and the pulse texture
 * scrolls with time. For example, 30 of 60 energy gives half speed and an offset of -0.25.
 */
using UnityEngine;

public class SA_Motherbase : MonoBehaviour
{
	public GameObject							modelPrefab;

	private GameObject							model;
	private Renderer							buildProgressBar;
	private Renderer							pulseEffect;

	private MainController						mainController;

	void Start()
	{
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		buildProgressBar = model.transform.Find("BuildProgressBar").GetComponent<Renderer>();
		pulseEffect = model.transform.Find("MotherbasePulse").GetComponent<Renderer>();
		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
	}

	void Update()
	{
		float availableEnergyMultiplier = mainController.smartApplesView.availableEnergy / mainController.smartApplesView.GetMaxEnergyCapacity();
		model.GetComponent<Animation>()["Idle"].normalizedSpeed = availableEnergyMultiplier;
		buildProgressBar.material.mainTextureOffset = new Vector2(0f, -0.5f*availableEnergyMultiplier);
		pulseEffect.material.mainTextureOffset = new Vector2(Time.time, 0f);
	}
}
