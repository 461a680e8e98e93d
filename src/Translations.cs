using System;
using System.Xml;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// Holds the localization document. The document is static and loaded once, so later culture
    /// changes are not picked up by LoadXMLFile.
    /// </summary>
    public class Translations
    {


        private static XmlDocument translationXMLDoc;
        private static Translations instance;
        public static Translations Instance
        {
            get
            {
                // Created on first access, and the constructor loads the document.
                if (instance == null)
                    instance = new Translations();
                return instance;
            }
        }

        private XmlNode translationNode;

        public XmlDocument TransDoc
        {
            get
            {
                if (translationXMLDoc == null)
                    LoadXMLFile();
                return translationXMLDoc;
            }
        }

        /// <summary>
        /// 在本地化xml文件中读取指定的输出字段
        /// </summary>
        /// <param name="keyName">输出字段在本地化xml文件中的key</param>
        /// <returns></returns>
        public string GetStringFromKey(string keyName)
        {
            string outputString = string.Empty;
            // The root element is cached per instance on the first lookup.
            if (translationNode == null)
            {
                translationNode = TransDoc.DocumentElement;
            }
            // keyName is an XPath evaluated against the root element. A missing key gives an empty
            // string.
            XmlNode outputNode = translationNode.SelectSingleNode(keyName);
            if (outputNode != null)
            {
                outputString = outputNode.InnerText;
            }
            return outputString;
        }

        private Translations()
        {
            LoadXMLFile();
        }

        // Access the application resource dictionary to find or create the localization xml binding
        private XmlDocument LoadXMLFile()
        {
            // The file name comes from the current culture name in lower case; for example "en-US"
            // loads Loc_en-us.xml.
            if (translationXMLDoc == null)
            {
                //load xml file.
                Uri uri = new Uri("pack://application:,,,/View/Resources/Localizations/Loc_" + CultureInfo.CurrentCulture.Name.ToLower() + ".xml");
                // The provider under "MFGTest_Trans" is shared with bindings, so reusing it and
                // changing Source updates the controls bound to it.
                XmlDataProvider xmlProvider = FindResource("MFGTest_Trans");
                if (xmlProvider == null)
                {
                    // Create new instance
                    xmlProvider = new XmlDataProvider();
                    // Loads synchronously so that Document can be read right after Source is set.
                    xmlProvider.IsAsynchronous = false;
                    //  use the current cultrue language for localization
                    xmlProvider.Source = uri;
                    // Add it to the application resource dictionary
                    AddToAppResource("MFGTest_Trans", xmlProvider);

                }
                else
                {
                    // Update the source so it changes the controls bound to it
                    xmlProvider.Source = uri;

                }

                // A culture without a localization file falls back to Loc_en-us.xml.
                if (xmlProvider.Document == null)
                {
                    xmlProvider.Source = new Uri("pack://application:,,,/View/Resources/Localizations/Loc_en-us.xml");
                }

                // Override the reference document
                translationXMLDoc = xmlProvider.Document;
            }
            return translationXMLDoc;
        }

        // Check to see if it exists first
        private XmlDataProvider FindResource(string resourceKey)
        {
            // Returns null on any failure, or when there is no Application, which makes the caller
            // create a new provider.
            XmlDataProvider res = null;
            try
            {
                if (Application.Current != null)
                    res = (XmlDataProvider)Application.Current.TryFindResource(resourceKey);
            }
            catch
            {
                // fail the silence 
                // Security permission
            }

            return res;
        }

        // Safely add the object to the application resource dictionary
        private void AddToAppResource(string resourceKey, XmlDataProvider provider)
        {
            // Without an Application the provider is not registered, but it is still used for the
            // document.
            try
            {
                if (Application.Current != null)
                    Application.Current.Resources.Add(resourceKey, provider);
            }
            catch
            {
                //fail the silence 
                // Security permission
            }
        }
    }
}
