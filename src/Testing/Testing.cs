/*
 * Empty Update body; the component does nothing each frame.
 */
using UnityEngine;

namespace Testing {
  public class Testing : MonoBehaviour {
    void Update() {

    }
  }
}
