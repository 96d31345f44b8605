/*
 * Parses a promotion XML string on a worker thread and, back on the main thread, stores each
 * recognised child of the root into CsDataManager, then raises the static OnXmlParsed.
 * StoreElementsAsData picks a store method by element name. Each store method builds a data object
 * through CreateDataObjectFromElement, which sets every public instance field from the text of the
 * child element named like the field, using field lists cached per type. The static isXmlParsing
 * flag stays true from the call until the main-thread step finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using System.Reflection;

namespace LorleMex.Data
{
	public class CsDataXmlParser
	{
		public CsDataXmlParser()
		{
		}

		//*************************************************************************
		//  HANDLERS
		//*************************************************************************
		public delegate void CsDataXmlParserHandler();
		//*************************************************************************
		//  EVENTS
		//*************************************************************************
		public static event CsDataXmlParserHandler OnXmlParsed;

		//*************************************************************************
		//  MEMBERS
		//*************************************************************************
		private static bool isXmlParsing = false;
		/// <summary>
		/// Filled on the first use of each type and read afterwards; every access happens in the
		/// main-thread step, so the worker thread never touches it.
		/// </summary>
		private static Dictionary<Type, FieldInfo[]> typeFieldsDictionary = new Dictionary<Type, FieldInfo[]>();
		//*************************************************************************
		//  PUBLIC METHODS
		//*************************************************************************
		public static void ParseXmlAndStoreAsData (string promotionXmlString)
		{
			// Set before the worker starts, so IsXmlParsing reports true at once; it is cleared
			// only in the queued main-thread step.
			isXmlParsing = true;
			CsThreadManager.RunAsync(() =>
			{
				// Only parsing runs on the worker; storing into the shared managers is queued to
				// the main thread.
				IEnumerable<XElement> elements = ParseXmlAndGetElements(promotionXmlString);
				CsThreadManager.QueueOnMainThread(() =>
				                                  {
					// Null means the string could not be parsed. In that case nothing is stored,
					// OnXmlParsed is not raised, and only the flag is cleared.
					if (elements != null)
					{
						StoreElementsAsData(elements);	

						if (OnXmlParsed != null)
						{
							// Raised once after all elements are processed, even if some elements
							// failed and were only logged.
							OnXmlParsed();
						}
					}
					isXmlParsing = false;
				}
				);
			}
			);
		}
		
		public static bool IsXmlParsing ()
		{
			return isXmlParsing;
		}		
		//*************************************************************************
		//  PRIVATE METHODS
		//*************************************************************************
		private static IEnumerable<XElement> ParseXmlAndGetElements (string xmlString)
		{
			IEnumerable<XElement> elements = null;
			try
			{
				// Trim drops leading whitespace, which XDocument.Parse rejects before an XML
				// declaration. A null string throws here and ends in the catch, which gives null.
				XDocument mainDocument = XDocument.Parse(xmlString.Trim());
				XElement mainRoot = mainDocument.Root;
				// Elements() is evaluated lazily, so the child list is actually walked later on
				// the main thread.
				elements = mainRoot.Elements();
			}
			catch
			{
				CsLogger.Log("CrossPromotion -> Parsing error occurred for following XML string: " + xmlString);
			}
			
			return elements;
			
		}
		
		private static void StoreElementsAsData(IEnumerable<XElement> elements)
		{
			CsDataManager dataManager = CsDataManager.GetDataManager();
			// Children are handled in document order and each setter replaces the stored value, so
			// when a name repeats, the last element wins.
			foreach (XElement element in elements)
			{
				string elementName = element.Name.ToString();
				// A failure in one element is logged and the loop moves on, so the other elements
				// are still stored.
				try
				{
					// Names are compared exactly, including case, and unlisted names are skipped
					// silently. An element in an XML namespace would not match, since
					// XName.ToString puts the namespace in front.
					switch (elementName)
					{
					case "gamefull":
						StoreGameFullElementAsData(element, dataManager);
						break;
					case "splash":
						StoreSplashElementAsData(element, dataManager);
						break;
					case "review":
						// Review, mail and Facebook setters also write to player prefs through
						// CsDataManager; the other kinds stay in memory only.
						StoreReviewElementAsData(element, dataManager);
						break;

					case "mail":
						StoreMailElementAsData(element, dataManager);
						break;
					case "facebook":
						StoreFacebookElementAsData(element, dataManager);
						break;
					case "customstrings":
						StoreCustomStringElementsAsData(element, dataManager);
						break;
					case "trailer":
						StoreTrailerElementAsData(element, dataManager);
						break;
					case "promotedtitles":
						StorePromotedTitlesElementAsData(element, dataManager);
						break;
					}
				}
				catch
				{
					CsLogger.Log("CrossPromotion -> An error occured while parsing element "
					             + elementName + ". Element's xml: " + element);
				}
			}
		}
		
		private static void StoreGameFullElementAsData(XElement gameFullElement, CsDataManager dataManager)
		{
			CsDataGameFull gameFullData = ParseGameFullElement(gameFullElement);
			dataManager.SetGameFullData(gameFullData);
		}
		
		private static void StoreSplashElementAsData(XElement splashElement, CsDataManager dataManager)
		{
			CsDataSplash splashData = ParseSplashElement(splashElement);
			dataManager.SetSplashData(splashData);
		}
		
		
		private static void StoreReviewElementAsData(XElement reviewElement, CsDataManager dataManager)
		{
			CsDataReview reviewData = ParseReviewElement(reviewElement);
			dataManager.SetReviewData(reviewData);
		}
		
		private static void StoreMailElementAsData(XElement mailElement, CsDataManager dataManager)
		{
			CsDataMail mailData = CreateDataObjectFromElement<CsDataMail>(mailElement);
			dataManager.SetMailData(mailData);
		}
		
		private static void StoreFacebookElementAsData(XElement facebookElement, CsDataManager dataManager)
		{
			CsDataFacebook facebookData = ParseFacebookElement(facebookElement);
			dataManager.SetFacebookData(facebookData);
		}
		
		private static void StoreCustomStringElementsAsData(XElement customStringsElement, CsDataManager dataManager)
		{
			// Only direct customstring children are read; with none, an empty list still replaces
			// the stored one.
			IEnumerable<XElement> customStringElements = customStringsElement.Elements("customstring");
			List<CsDataCustomString> customStringsData = ParseCustomStringElements(customStringElements);
			dataManager.SetCustomStringsData(customStringsData);
		}
		
		private static void StoreTrailerElementAsData (XElement trailerElement, CsDataManager dataManager)
		{
			CsDataTrailer trailerData = ParseTrailerElement(trailerElement);
			dataManager.SetTrailerData(trailerData);
		}
		
		private static void StorePromotedTitlesElementAsData (XElement promotedTitlesElement, CsDataManager dataManager)
		{
			XElement bigTitleElement = promotedTitlesElement.Element("bigtitle");
			// A missing bigtitle leaves any earlier big title in place; the same holds for
			// smalltitles below.
			if (bigTitleElement != null)
			{
				StoreBigTitleElementAsData(bigTitleElement, dataManager);
			}

			XElement smalTitlesElement = promotedTitlesElement.Element("smalltitles");
			if (smalTitlesElement != null)
			{
				StoreSmallTitlesElementAsData(smalTitlesElement, dataManager);
			}
		}
		
		private static void StoreBigTitleElementAsData (XElement bigTitleElement, CsDataManager dataManager)
		{
			CsDataBigTitle bigTitleData = ParseBigTitleElement(bigTitleElement);
			dataManager.SetBigTitleData(bigTitleData);
		}
		
		private static void StoreSmallTitlesElementAsData (XElement smalTitlesElement, CsDataManager dataManager)
		{
			IEnumerable<XElement> smallTitleElements = smalTitlesElement.Elements("smalltitle");
			List<CsDataSmallTitle> smallTitlesData = ParseSmallTitleElements(smallTitleElements);
			dataManager.SetSmallTitlesData(smallTitlesData);
		}
		
		//------------------------------------------------
		
		private static CsDataGameFull ParseGameFullElement (XElement gameFullElement)
		{
			return CreateDataObjectFromElement<CsDataGameFull>(gameFullElement);
		}
				
		private static CsDataReview ParseReviewElement (XElement reviewElement)
		{
			return CreateDataObjectFromElement<CsDataReview>(reviewElement);
		}
	
		private static CsDataMail ParseMailElement (XElement mailElement)
		{
			return CreateDataObjectFromElement<CsDataMail>(mailElement);
		}
		
		private static CsDataFacebook ParseFacebookElement (XElement facebookElement)
		{
			return CreateDataObjectFromElement<CsDataFacebook>(facebookElement);
		}
		
		private static List<CsDataCustomString> ParseCustomStringElements (IEnumerable<XElement> customStringElements)
		{
			return CreateDataObjectFromElement<CsDataCustomString>(customStringElements);
		}

		private static CsDataTrailer ParseTrailerElement (XElement trailerElement)
		{
			return CreateDataObjectFromElement<CsDataTrailer>(trailerElement);
		}

		private static CsDataSplash ParseSplashElement (XElement splashElement)
		{
			return CreateDataObjectFromElement<CsDataSplash>(splashElement);
		}
		
		private static CsDataBigTitle ParseBigTitleElement (XElement bigTitleElement)
		{
			return CreateDataObjectFromElement<CsDataBigTitle>(bigTitleElement);
		}
		
		private static List<CsDataSmallTitle> ParseSmallTitleElements (IEnumerable<XElement> smallTitleElements)
		{
			return CreateDataObjectFromElement<CsDataSmallTitle>(smallTitleElements);
		}
		
		//*************************************************************************
		//  GENERIC DATA CREATORS
		//*************************************************************************
		private static List<T> CreateDataObjectFromElement<T> (IEnumerable<XElement> dataElements) where T: new()
		{
			// Creates one object per element, in document order; an empty sequence gives an empty
			// list, not null.
			List<T> dataObjects = new List<T>();
			foreach (XElement dataElement in dataElements)
			{
				T dataObject = CreateDataObjectFromElement<T>(dataElement);
				dataObjects.Add(dataObject);
			}
			
			return dataObjects;
		}
		
		private static T CreateDataObjectFromElement<T> (XElement dataElement) where T: new()
		{
			// Fields without a matching child keep their default, which is null for strings.
			T dataObject = new T();
			
			Type instancyType = typeof(T);
			FieldInfo[] publicFields = GetFieldForType(instancyType);
			
			foreach (FieldInfo field in publicFields)
			{
				string fieldName = field.Name;
				// Looks up the first direct child whose name equals the field name exactly, so
				// <review><url>x</url></review> gives a CsDataReview whose url is "x".
				XElement fieldDataElement = dataElement.Element(fieldName);
				if (fieldDataElement != null)
				{
					// Value joins the text of all descendants, so markup inside the child is
					// flattened into one string.
					string fieldData = fieldDataElement.Value;
					// Assigns the string as is, so every public field of T must be a string. Any
					// other field type makes SetValue throw, and the per-element catch in
					// StoreElementsAsData logs it.
					field.SetValue(dataObject, fieldData);
				}
				else
				{
					CsLogger.Log("CrossPromotion -> missing xml data for field " + fieldName + " in " + instancyType);
				}
			}
			
			return dataObject;
		}
		
		private static FieldInfo[] GetFieldForType(Type type)
		{	
			FieldInfo[] publicFields = null;
			
			if (typeFieldsDictionary.TryGetValue(type, out publicFields) == false)
			{
				// Takes public instance fields only; private fields, static fields and properties
				// are never filled.
				publicFields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
				typeFieldsDictionary.Add(type, publicFields);
			}
			
			return publicFields;
		}
	}
}
