/*
 * A page frame that fills its owning dictionary and keeps a reference to it and to its page name.
 * It adds empty activation hooks for subclasses and adds a page name attribute when saved to XML.
 */
using System.Xml;
using UnityEngine;

namespace SpyGUI
{
    public class UIDictionaryPage : UIFrame
    {
        private UIDictionary pageDictionary;
        private string pageName = string.Empty;

        /// <summary>
        /// The dictionary is both the owner and the fit target, so the page covers the dictionary's
        /// area.
        /// </summary>
        public UIDictionaryPage(UIDictionary PageDictionary, string name) :
            base(PageDictionary, UIPositionParameter.FitTo(PageDictionary))
        {
            Name = name;
            pageName = name;
            pageDictionary = PageDictionary;
        }

        override protected void Render()
        {
            base.Render();
        }

        public virtual void OnActivate()
        { }

        public virtual void OnDeactivate()
        { }

        public UIDictionary PageDictionary
        {
            get
            {
                return pageDictionary;
            }
        }

        /// <summary>
        /// Without position parameters, the UIFrame output is wrapped in this page's own
        /// UIDictionaryPage element, which also gets pageName. In position mode it writes straight
        /// into node and adds nothing.
        /// </summary>
        public override void SaveToXml(XmlElement node, XmlDocument document, bool savePositionParameters)
        {
            XmlElement self = null;
            if (!savePositionParameters)
            {
                self = document.CreateElement("UIDictionaryPage");
                node.AppendChild(self);
            }

            base.SaveToXml(savePositionParameters ? node : self, document, savePositionParameters);

            // UIDictionaryPage parameters
            if (savePositionParameters)
            {
                return;
            }
            UIManager.SetAttribute("pageName", pageName, self, document);
        }

        public override void LoadFromXml(XmlElement node, XmlDocument document)
        {
            base.LoadFromXml(node, document);
        }
    }
}
