using UnityEngine;

namespace Core.Words
{
    /// <summary>
    /// A station's word. The station turns its input on and off through receiveInputController
    /// (when set), which is linked into the word object's own controller.
    /// </summary>
    public class WordStack : MonoBehaviour
    {
        public WordObject wordObject;
        public BoolController receiveInputController;

        void Awake()
        {
            if (receiveInputController)
            {
                wordObject.receiveInputController.AddLink(receiveInputController);
            }
        }
    }
}
