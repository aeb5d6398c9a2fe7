using UnityEngine;

// Demo MonoBehaviour to simply place in the scene and see result
//   DO NOT USE FOR REFERENCE !
public class iOSHapticFeedbackExample : MonoBehaviour {
  void OnGUI() {
    // Casts 0 to 6 to iOSFeedbackType and draws a 50-pixel button every 60 pixels down.
    for (int i = 0; i < 7; ++i) {
      if( GUI.Button( new Rect( 0f, i * 60f, 300f, 50f ), "Trigger " + ((iOSHapticFeedback.iOSFeedbackType)i).ToString() ) ) {
        iOSHapticFeedback.Instance.Trigger( (iOSHapticFeedback.iOSFeedbackType) i );
      }
    }
  }
}
