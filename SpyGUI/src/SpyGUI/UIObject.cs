using System;
using UnityEngine;
using System.Xml;

namespace SpyGUI
{
    /// <summary>
    /// Base of every UI element. It carries the name, the owner and the ID used as the key in the
    /// manager's ObjectList.
    /// </summary>
    public class UIObject : IChild
    {
        #region Private Static Fields
        private static int lastUniqueID = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// IDs start at 1 and rise with every object made this way. UIManager.Instance must already
        /// exist.
        /// </summary>
        public UIObject()
        {
            lastUniqueID++;
            UniqueID = lastUniqueID;
            UIManager.AddFrame(this);
        }

        /// <summary>
        /// This constructor does not register the object; it moves lastUniqueID past the loaded ID,
        /// so objects made later get new IDs. A non-empty owner ID must already be present in
        /// ObjectList, and an empty one means no owner.
        /// </summary>
        public UIObject(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            UniqueID = Convert.ToInt32(node.Attributes["ID"].Value);
            lastUniqueID = Math.Max(lastUniqueID, UniqueID);
            string ownerValue = node.Attributes["owner"].Value;
            if (ownerValue != string.Empty)
            {
                Owner = (UIFrame)UIManager.Instance.ObjectList[Convert.ToInt32(node.Attributes["owner"].Value)];
             }
            else
               Owner = null;
        }
        #endregion

        #region Public Properties
        public string Name { get; set; }
        public UIFrame Owner { get; set; }
        public int UniqueID { get; private set; }
        #endregion

        #region Save-Load
        public virtual void SaveToXml(XmlElement node, XmlDocument document, bool savePositionParameters)
        {

            // In the position-parameter pass a plain object writes nothing.
            if (savePositionParameters)
                return;
            XmlElement objectRoot = document.CreateElement("UIObject");
            node.AppendChild(objectRoot);
            UIManager.SetAttribute("name", Name, objectRoot, document);
            UIManager.SetAttribute("ID", UniqueID.ToString(), objectRoot, document);
            UIManager.SetAttribute("owner", Owner == null ? string.Empty : Owner.UniqueID.ToString(), objectRoot, document);
        }


        public virtual void LoadFromXml(XmlElement node, XmlDocument document)
        {

        }
        #endregion 
    }
}
