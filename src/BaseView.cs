/*
 * Base for views arranged as a tree, where Init takes shared services from MainController or
 * copies them from a parent and registers with it. Update, LateUpdate and OnGUI pass down to the
 * first enabled child only, so a view's own hook runs just when none of its children is enabled.
 * HideView disables the view, its camera if hideCamera is set, and every child recursively, and
 * subclasses fill in the internal hooks.
 */
using UnityEngine;
using System.Collections;

public class BaseView 
{
	[System.NonSerialized]
	public MainController mainController;
	public Camera mainCamera;
	[System.NonSerialized]
	public AdWrapper adWrapper;
	[System.NonSerialized]
	public GameCenterWrapper gameCenterWrapper;
	[System.NonSerialized]
	public StoreKitWrapper storeKitWrapper;
	
	public Color transitionEffectColor;
	public bool hideCamera = true;
	
	private bool isEnabled;
	
	/// <summary>
	/// Kept in registration order, which decides which enabled child receives the per-frame calls.
	/// </summary>
	private ArrayList childs;
	
	public BaseView()
	{
		childs = new ArrayList();
	}
	
	protected virtual void internalInit()
	{
	}
	
	protected virtual void internalShowView()
	{
	}
	
	protected virtual void internalHideView()
	{
	}
	
	protected virtual void internalUpdate()
	{
	}
	
	protected virtual void internalLateUpdate()
	{
	}
	
	protected virtual void internalOnGUI()
	{
	}

	public virtual void OnEndGameOutroComplete()
	{
	}
	
	public virtual void OnEndGameIntroComplete()
	{
	}
	
	public bool IsEnabled()
	{
		return isEnabled;
	}
	
	public void Init(MainController iMainController, 
		AdWrapper iAdWrapper, GameCenterWrapper iGameCenterWrapper, StoreKitWrapper iStoreKitWrapper)
	{
		mainController = iMainController;
		adWrapper = iAdWrapper;
		gameCenterWrapper = iGameCenterWrapper;
		storeKitWrapper = iStoreKitWrapper;
		
		internalInit();
	}
	
	/// <summary>
	/// Copies the parent's references, so the parent must already be initialized or nulls are
	/// copied.
	/// </summary>
	public void Init(BaseView iParent)
	{
		Init(iParent.mainController, iParent.adWrapper, iParent.gameCenterWrapper, iParent.storeKitWrapper);
		
		iParent.AddChild(this);
	}
	
	public void ShowView()
	{
		isEnabled = true;
		
		if (mainCamera != null)
			mainCamera.gameObject.SetActive(true);
		
		internalShowView();
	}
	
	public void HideView()
	{
		isEnabled = false;
		
		if (mainCamera != null && hideCamera == true)
			mainCamera.gameObject.SetActive(false);
		
		internalHideView();
		//We also need to hide the children. Say for instance, unity machine.
		foreach(BaseView child in childs)
		{
			child.HideView();
		}
	}
	
	public void Update()
	{
		// With children A disabled and B enabled, B.Update runs and this view's internalUpdate is
		// skipped, and any later children are never checked.
		foreach(BaseView child in childs)
		{
			if (child.IsEnabled())
			{
				child.Update();
				return;
			}
		}
		internalUpdate();
	}
	
	public void LateUpdate()
	{
		foreach(BaseView child in childs)
		{
			if (child.IsEnabled())
			{
				child.LateUpdate();
				return;
			}
		}
		internalLateUpdate();
	}
	
	public void OnGUI()
	{
		foreach(BaseView child in childs)
		{
			if (child.IsEnabled())
			{
				child.OnGUI();
				return;
			}
		}
		internalOnGUI();
	}
	
	protected void AddChild(BaseView iChild)
	{
		childs.Add(iChild);
	}
	
	protected void PlayGUIClickSound()
	{
		mainController.guiClickSoundSource.Play();
	}
}
