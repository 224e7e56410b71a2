/*
 * Adds a resizable special image to the guide window. ShowDragon and HideDragon move the mask's z
 * depth to 250 or back to 0, keeping its x and y.
 */
using UnityEngine;
using UnityEngine.UI;
using FrameWork.GuideSystem;

public class GuideWindow : GuideWindowBase { 

	public Image m_specialImage;

	public void ShowSpecialImage(Vector2 sizeDelta)
	{
		m_specialImage.gameObject.SetActive(true);
		m_specialImage.GetComponent<RectTransform>().sizeDelta= sizeDelta;
	}

	public void HideSpecialImage()
	{
		m_specialImage.gameObject.SetActive(false);
	}

	public void ShowDragon()
	{

		Vector3 maskPos =m_mask.GetComponent<RectTransform>().anchoredPosition3D;
		maskPos.z=250;
		m_mask.GetComponent<RectTransform>().anchoredPosition3D=maskPos;
	}

	public void HideDragon()
	{
		Vector3 maskPos =m_mask.GetComponent<RectTransform>().anchoredPosition3D;
		maskPos.z=0;
		m_mask.GetComponent<RectTransform>().anchoredPosition3D=maskPos;
	}
}
