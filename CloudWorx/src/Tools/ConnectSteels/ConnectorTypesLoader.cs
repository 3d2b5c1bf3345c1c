/*
 * Reads the steel connections XML installed for the running Revit version and UI language, and
 * turns each PaletteItem element into a SteelConnectorType. The localized folder is tried first,
 * then en-US. If neither file exists, an exception is thrown.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CloudWorx.Tools.ConnectSteels
{
	internal class ConnectorTypesLoader
	{
		private readonly Application _application;
		private readonly Document _document;

		public ICollection<SteelConnectorType> SteelConnectorTypes { get; }

		public ConnectorTypesLoader(Application application, Document document)
		{
			_application = application;
			_document = document;
			SteelConnectorTypes = new List<SteelConnectorType>();
		}

		public void LoadSteelConnectorTypes()
		{
			var connectionsDocument = new XmlDocument();
			connectionsDocument.Load(GetPathToConnectionsDataFile());
			var paletteItems = connectionsDocument.GetElementsByTagName("PaletteItem");

			// Building each SteelConnectorType creates a StructuralConnectionHandlerType in the
			// document, so the loop needs an open transaction. Repeated calls append to the same
			// collection.
			using (var t = new SafeTransaction(_document, "Load steel connector types"))
			{
				t.Start();
				foreach (XmlNode paletteItem in paletteItems)
					SteelConnectorTypes.Add(new SteelConnectorType(_document, paletteItem));
				t.Commit();
			}
		}

		private string GetPathToConnectionsDataFile()
		{
			string path = GetPathToConnectionsDataFile(false);

			// Falls back to the English folder when the localized file is missing.
			if (!File.Exists(path))
				path = GetPathToConnectionsDataFile(true);

			if (!File.Exists(path))
				throw new Exception(ResManager.GetString(Resources.FailedToLoadSteelConnectors));

			return path;
		}

		private string GetPathToConnectionsDataFile(bool isEnglish)
		{
			// For a German UI this is <CommonApplicationData>\Autodesk\Revit Steel Connections
			// <VersionNumber>\de-DE\SteelConnectionsData.xml.
			string pathToSteelConnectionsData = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				"Autodesk",
				"Revit Steel Connections " + _application.VersionNumber,
				GetLanguageFolderName(isEnglish),
				"SteelConnectionsData.xml");

			return pathToSteelConnectionsData;
		}

		private string GetLanguageFolderName(bool isEnglish)
		{
			if (isEnglish)
				return "en-US";

			// Maps the Revit UI language to a folder name. Dutch shares the German folder, British
			// English uses en-UK, and any unlisted language falls back to en-US.
			var languageType = _application.Language;
			switch (languageType)
			{
				case LanguageType.English_USA:
					return "en-US";
				case LanguageType.English_GB:
					return "en-UK";
				case LanguageType.German:
				case LanguageType.Dutch:
					return "de-DE";
				case LanguageType.Spanish:
					return "es-ES";
				case LanguageType.French:
					return "fr-FR";
				case LanguageType.Italian:
					return "it-IT";
				case LanguageType.Polish:
					return "pl-PL";
				case LanguageType.Chinese_Simplified:
					return @"zh-CN";
				case LanguageType.Chinese_Traditional:
					return "zh-TW";
				case LanguageType.Japanese:
					return "ja-JP";
				case LanguageType.Korean:
					return "ko-KR";
				case LanguageType.Russian:
					return "ru-RU";
				case LanguageType.Czech:
					return "cs-CZ";
				case LanguageType.Brazilian_Portuguese:
					return "pt-BR";
			}
			return "en-US";
		}
	}
}
