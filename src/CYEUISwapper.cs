/*
 * Shows one panel from the list by its GameObject name and hides the panel it showed before; a
 * name with no match changes nothing.
 */
using UnityEngine;

public class CYEUISwapper : MonoBehaviour {

    public  GameObject[] Panels;

    GameObject ActivePanel;

    public  void  SetActivePanel(string name) {
        foreach (GameObject Probe in Panels) {
            if (Probe.name == name) {
                if (ActivePanel) {
                    ActivePanel.SetActive(false);
                }

                ActivePanel = Probe;
                ActivePanel.SetActive(true);
                break;
            }
        }
    }
}
