/*
 * Reads the custom string "title" from the data manager and writes it into every TextMesh in
 * headlineTextMesh. When the data manager has no such string, every text mesh is cleared,
 * replacing whatever it showed before.
 */
using System.Collections.Generic;

using UnityEngine;

namespace LorleMex.PromoPage
{
	public class CsPromoPageHeadline : MonoBehaviour
	{
		[SerializeField]
		private List<TextMesh> headlineTextMesh = new List<TextMesh>();
		
		public void ShowHeadline()
		{
			string headlineString = GetHeadlineString();
			SetHeadlineText(headlineString);
		}
		
		private string GetHeadlineString()
		{
			string headlineString = string.Empty;
			
			CsDataManager dataManager = CsDataManager.GetDataManager();
			
			CsDataCustomString titleString = dataManager.GetCustomStringData("title");
            headlineString = titleString != null ? titleString.value : headlineString;
			
			return headlineString;
		}
		
		private void SetHeadlineText(string text)
		{
            headlineTextMesh.ForEach(textMesh => textMesh.text = text);
		}
	}
}
