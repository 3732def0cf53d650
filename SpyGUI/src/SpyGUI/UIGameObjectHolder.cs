/*
 * Each update, keeps the attached GameObject under this frame's center. It converts the top-down
 * GUI y to screen y, so a center at y 100 on a 600-pixel screen gives 500. It uses the object's z
 * distance from the main camera as depth and keeps the object's own z.
 */
using UnityEngine;

namespace SpyGUI
{
    class UIGameObjectHolder : UIFrame
    {
        public UIGameObjectHolder(UIFrame Owner, params UIPositionParameter[] positionParameters)
            : base(Owner, positionParameters)
        {
            HolderObject = null;
        }

        protected override void ObjectUpdate()
        {
            if (HolderObject != null)
            {
                Vector3 tPosition = Camera.mainCamera.ScreenToWorldPoint(new Vector3(AbsoluteCenterX, Screen.height - AbsoluteCenterY,
                    HolderObject.transform.position.z - Camera.mainCamera.transform.position.z));
                HolderObject.transform.position = new Vector3(tPosition.x, tPosition.y, HolderObject.transform.position.z);
            }
        }

        protected override void Render()
        {
            base.Render();
        }

        public GameObject HolderObject
        {
            get;
            set;
        }
    }
}
