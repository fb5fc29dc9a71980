/*
 * Deactivates its GameObject in Awake when Santa appears in disableInProducts; the other entries
 * in the array have no effect here.
 */
using UnityEngine;

public class ProductShowHide : MonoBehaviour
{
    public enum Products
    {
		Eddie,
        Rider,
        Santa,
    }
	
	public Products[] disableInProducts;

    void Awake()
    {
		bool disable = false;
		foreach(Products check in disableInProducts)
		{
			if(check == Products.Santa)
			{
				disable = true;
				break;
			}
		}
		
		if(disable)
		{
			gameObject.SetActive(false);
		}
		
	}
}
