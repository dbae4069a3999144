/*
 * Product-sync handler for the group-buy channel, implementing ISyncProduct on top of Handler.
 * DownloadSku(string type) returns without using its argument, and every other member throws
 * NotImplementedException. This includes both the parameterless and the styleID forms of each
 * update and upload method.
 */
using System; using System.Collections; using System.Text; using System.Text.RegularExpressions; using Tiger.EShop.Entity; using Top.Api; using System.Web; using UnionMallEntity; using UnionMallBll; using System.Collections.Generic; using System.IO; using Tiger.Common; using Tiger.EShop.BusinessLogic; namespace UnionMallSync.LaShou { 	public class LaShouProduct : Handler, ISyncProduct 	{
	    public void DownloadSku(string type)
	    {
	        
	    }
	    public void FreeShipping() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void FreeShipping(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void Shipping() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void Shipping(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdatePrice() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdatePrice(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateOnhand() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateOnhand(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateDesc() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateDesc(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateImage(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UploadProduct() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UploadProduct(string styleID) 
		{ 
			throw new NotImplementedException(); 
		}
	    public void DownloadSku() 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateCategory(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateProperties(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		/// <summary>
		/// GetImgUrl, GetStylItem and GetHtml throw rather than return a value, so a caller that
		/// loops over handlers cannot read results from this one.
		/// </summary>
		public string GetImgUrl(string filename, string name) 
		{ 
			throw new NotImplementedException(); 
		} 
		public IDictionary GetStylItem(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateImageByProp(string styleID) 
		{ 
			throw new NotImplementedException(); 
		} 
		public void UpdateImageByProp() 
		{ 
			throw new NotImplementedException(); 
		} 
		public string GetHtml(string styleID) 
		{ 
			throw new NotImplementedException(); 
		}
	}
}
