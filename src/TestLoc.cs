/*
 * Each call swaps two labels between two string sets: one by CSV line number, one via GetLater.
 */
using UnityEngine;

public class TestLoc : MonoBehaviour {

	public UILocLabelText labelGetTest;
	public UILocLabelText labelGetLaterTest;

	private bool testA = false;

	public void TestStrings() {
		if (testA) {
			labelGetTest.SetCSVLineNo(7);
			labelGetLaterTest.textLabel.text = LocManager.instance.GetLater("Naughty, not localising your strings");
		} else {
			labelGetTest.SetCSVLineNo(2);
			labelGetLaterTest.textLabel.text = LocManager.instance.GetLater("This debug thinggg");
		}
		testA = !testA;
	}
}
