/*
 * Shows or hides the parameter rows of the main form using eight flags in
 * allParams.bIsShowedParam, and releases the form's designer-created components on disposal. The
 * same eight flags are applied to ten numbered groups of controls, so flag k governs row k in
 * every group at once. In rows 5, 6 and 7 the checkboxes stay hidden whatever the flag says, while
 * the labels in those rows still follow it. The visibility method reads the flags only when it
 * runs, so it has to be called again after the flags change before the form shows the new state.
 */
using System.IO.Ports;
using System.Windows.Forms;
using NetIniFileOperation;
using NetStandardOperation;
using NetFormAutoSizeOperation;
using NetThreadCallControlsFunction;
using NetCommunication.SerialPorts;
using NetLogOperation;

namespace IntelligentSoftware
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Copies the eight display flags into the Visible property of every row in all ten groups.
        /// It changes nothing else, so calling it again simply reapplies the current flags.
        /// allParams must be non-null and bIsShowedParam must reach index 7. Otherwise the first
        /// failing access throws, and every control assigned before that point keeps its new value
        /// while the rest keep their old ones.
        /// </summary>
        private void SetShowedParamControls()
        {
            // Group 1. The flag index picks the row: index 0 drives the first row's caption label,
            // checkbox and lb-prefixed label, and so on down to index 7. Setting Visible to true
            // only shows a control if its container is visible as well, so a hidden parent still
            // hides these rows whatever the flag is.
            label1.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror1.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror1.Visible = allParams.bIsShowedParam[0];
            // The rows for flags 1 and 4 have two plain labels each instead of one, so both labels
            // are switched together. If one of them were left out, a stray caption would stay on
            // screen beside a hidden row.
            label5.Visible = allParams.bIsShowedParam[1];
            label34.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror1.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror1.Visible = allParams.bIsShowedParam[1];
            label7.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror1.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror1.Visible = allParams.bIsShowedParam[2];
            label3.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror1.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror1.Visible = allParams.bIsShowedParam[3];
            label38.Visible = allParams.bIsShowedParam[4];
            label11.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror1.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror1.Visible = allParams.bIsShowedParam[4];
            label13.Visible = allParams.bIsShowedParam[5];
            // The checkboxes of rows 5, 6 and 7 are hidden unconditionally. For example, with
            // bIsShowedParam[5] true, label13 and lbPassGas1 appear but ckbPassGas1 stays hidden.
            // With the flag false, all three are hidden.
            ckbPassGas1.Visible = false;
            lbPassGas1.Visible = allParams.bIsShowedParam[5];
            label9.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas1.Visible = false;
            lbCuttingGas1.Visible = allParams.bIsShowedParam[6];
            label4.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature1.Visible = false;
            lbRisingTemperature1.Visible = allParams.bIsShowedParam[7];

            // Group 2 repeats group 1 with the suffix-2 controls. Its caption labels are not
            // numbered in step with group 1 (label32 here, label1 there). When a row is added or
            // changed, the label names have to be looked up on the form rather than worked out
            // from the group number.
            label32.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror2.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror2.Visible = allParams.bIsShowedParam[0];
            label42.Visible = allParams.bIsShowedParam[1];
            label6.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror2.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror2.Visible = allParams.bIsShowedParam[1];
            label28.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror2.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror2.Visible = allParams.bIsShowedParam[2];
            label30.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror2.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror2.Visible = allParams.bIsShowedParam[3];
            label45.Visible = allParams.bIsShowedParam[4];
            label8.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror2.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror2.Visible = allParams.bIsShowedParam[4];
            label25.Visible = allParams.bIsShowedParam[5];
            // Same forced hiding as in group 1: only the caption and lb label of the pass-gas row
            // react to flag 5.
            ckbPassGas2.Visible = false;
            lbPassGas2.Visible = allParams.bIsShowedParam[5];
            label24.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas2.Visible = false;
            lbCuttingGas2.Visible = allParams.bIsShowedParam[6];
            label21.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature2.Visible = false;
            lbRisingTemperature2.Visible = allParams.bIsShowedParam[7];

            // Group 3 uses the same mapping of flags 0 to 7 onto the eight rows, again with two
            // labels for rows 1 and 4.
            label48.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror3.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror3.Visible = allParams.bIsShowedParam[0];
            label50.Visible = allParams.bIsShowedParam[1];
            label10.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror3.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror3.Visible = allParams.bIsShowedParam[1];
            label44.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror3.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror3.Visible = allParams.bIsShowedParam[2];
            label46.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror3.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror3.Visible = allParams.bIsShowedParam[3];
            label52.Visible = allParams.bIsShowedParam[4];
            label12.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror3.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror3.Visible = allParams.bIsShowedParam[4];
            label41.Visible = allParams.bIsShowedParam[5];
            // Rows 5 to 7 of group 3 keep their checkboxes hidden, just as in the other groups.
            ckbPassGas3.Visible = false;
            lbPassGas3.Visible = allParams.bIsShowedParam[5];
            label40.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas3.Visible = false;
            lbCuttingGas3.Visible = allParams.bIsShowedParam[6];
            label37.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature3.Visible = false;
            lbRisingTemperature3.Visible = allParams.bIsShowedParam[7];

            // Group 4. Every group has to apply the flags in the same way. If a line were dropped
            // from one group, that row in that group would keep whatever visibility it last had
            // instead of following the flag.
            label64.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror4.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror4.Visible = allParams.bIsShowedParam[0];
            label54.Visible = allParams.bIsShowedParam[1];
            label14.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror4.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror4.Visible = allParams.bIsShowedParam[1];
            label60.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror4.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror4.Visible = allParams.bIsShowedParam[2];
            label62.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror4.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror4.Visible = allParams.bIsShowedParam[3];
            label58.Visible = allParams.bIsShowedParam[4];
            label15.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror4.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror4.Visible = allParams.bIsShowedParam[4];
            label57.Visible = allParams.bIsShowedParam[5];
            // The checkbox stays hidden here too, so turning flag 5 on never shows a checkbox in
            // any group.
            ckbPassGas4.Visible = false;
            lbPassGas4.Visible = allParams.bIsShowedParam[5];
            label56.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas4.Visible = false;
            lbCuttingGas4.Visible = allParams.bIsShowedParam[6];
            label39.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature4.Visible = false;
            lbRisingTemperature4.Visible = allParams.bIsShowedParam[7];

            // Group 5 has the same layout of eight rows. Its captions (label80, label61, label17
            // and so on) again follow no pattern tied to the group number.
            label80.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror5.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror5.Visible = allParams.bIsShowedParam[0];
            label61.Visible = allParams.bIsShowedParam[1];
            label17.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror5.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror5.Visible = allParams.bIsShowedParam[1];
            label76.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror5.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror5.Visible = allParams.bIsShowedParam[2];
            label78.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror5.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror5.Visible = allParams.bIsShowedParam[3];
            label65.Visible = allParams.bIsShowedParam[4];
            label18.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror5.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror5.Visible = allParams.bIsShowedParam[4];
            label73.Visible = allParams.bIsShowedParam[5];
            // The pass-gas, cutting-gas and temperature checkboxes of group 5 are forced hidden,
            // as elsewhere.
            ckbPassGas5.Visible = false;
            lbPassGas5.Visible = allParams.bIsShowedParam[5];
            label72.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas5.Visible = false;
            lbCuttingGas5.Visible = allParams.bIsShowedParam[6];
            label43.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature5.Visible = false;
            lbRisingTemperature5.Visible = allParams.bIsShowedParam[7];

            // Group 6. Flag 0 here controls label96 together with the suffix-6 protect-mirror
            // controls.
            label96.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror6.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror6.Visible = allParams.bIsShowedParam[0];
            label66.Visible = allParams.bIsShowedParam[1];
            label35.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror6.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror6.Visible = allParams.bIsShowedParam[1];
            label92.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror6.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror6.Visible = allParams.bIsShowedParam[2];
            label94.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror6.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror6.Visible = allParams.bIsShowedParam[3];
            label67.Visible = allParams.bIsShowedParam[4];
            label36.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror6.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror6.Visible = allParams.bIsShowedParam[4];
            label89.Visible = allParams.bIsShowedParam[5];
            // The last three checkboxes are hidden regardless of flags 5 to 7.
            ckbPassGas6.Visible = false;
            lbPassGas6.Visible = allParams.bIsShowedParam[5];
            label88.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas6.Visible = false;
            lbCuttingGas6.Visible = allParams.bIsShowedParam[6];
            label49.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature6.Visible = false;
            lbRisingTemperature6.Visible = allParams.bIsShowedParam[7];

            // Group 7 repeats the pattern. The flags are read once per assignment rather than
            // cached, so all ten groups see the same values only as long as nothing changes the
            // array while this method runs.
            label112.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror7.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror7.Visible = allParams.bIsShowedParam[0];
            label68.Visible = allParams.bIsShowedParam[1];
            label29.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror7.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror7.Visible = allParams.bIsShowedParam[1];
            label108.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror7.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror7.Visible = allParams.bIsShowedParam[2];
            label110.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror7.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror7.Visible = allParams.bIsShowedParam[3];
            label69.Visible = allParams.bIsShowedParam[4];
            label33.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror7.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror7.Visible = allParams.bIsShowedParam[4];
            label105.Visible = allParams.bIsShowedParam[5];
            // The checkboxes in group 7's last three rows stay hidden; only their captions and lb
            // labels follow the flags.
            ckbPassGas7.Visible = false;
            lbPassGas7.Visible = allParams.bIsShowedParam[5];
            label104.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas7.Visible = false;
            lbCuttingGas7.Visible = allParams.bIsShowedParam[6];
            label51.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature7.Visible = false;
            lbRisingTemperature7.Visible = allParams.bIsShowedParam[7];

            // Group 8 follows the same mapping, with label70 and label26 sharing flag 1 and
            // label71 and label27 sharing flag 4.
            label128.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror8.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror8.Visible = allParams.bIsShowedParam[0];
            label70.Visible = allParams.bIsShowedParam[1];
            label26.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror8.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror8.Visible = allParams.bIsShowedParam[1];
            label124.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror8.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror8.Visible = allParams.bIsShowedParam[2];
            label126.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror8.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror8.Visible = allParams.bIsShowedParam[3];
            label71.Visible = allParams.bIsShowedParam[4];
            label27.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror8.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror8.Visible = allParams.bIsShowedParam[4];
            label121.Visible = allParams.bIsShowedParam[5];
            // As in every group, the checkboxes of the last three rows are always hidden.
            ckbPassGas8.Visible = false;
            lbPassGas8.Visible = allParams.bIsShowedParam[5];
            label120.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas8.Visible = false;
            lbCuttingGas8.Visible = allParams.bIsShowedParam[6];
            label53.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature8.Visible = false;
            lbRisingTemperature8.Visible = allParams.bIsShowedParam[7];

            // Group 9. Flag 2, for example, shows or hides label140, ckbFocusMirror9 and
            // lbFocusMirror9 together.
            label144.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror9.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror9.Visible = allParams.bIsShowedParam[0];
            label74.Visible = allParams.bIsShowedParam[1];
            label22.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror9.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror9.Visible = allParams.bIsShowedParam[1];
            label140.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror9.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror9.Visible = allParams.bIsShowedParam[2];
            label142.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror9.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror9.Visible = allParams.bIsShowedParam[3];
            label75.Visible = allParams.bIsShowedParam[4];
            label23.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror9.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror9.Visible = allParams.bIsShowedParam[4];
            label137.Visible = allParams.bIsShowedParam[5];
            // Hidden checkboxes again for rows 5 to 7 of group 9.
            ckbPassGas9.Visible = false;
            lbPassGas9.Visible = allParams.bIsShowedParam[5];
            label136.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas9.Visible = false;
            lbCuttingGas9.Visible = allParams.bIsShowedParam[6];
            label55.Visible = allParams.bIsShowedParam[7];
            ckbRisingTemperature9.Visible = false;
            lbRisingTemperature9.Visible = allParams.bIsShowedParam[7];

            // Group 10 is the last group that reads the flags.
            label160.Visible = allParams.bIsShowedParam[0];
            ckbUpProtectMirror10.Visible = allParams.bIsShowedParam[0];
            lbUpProtectMirror10.Visible = allParams.bIsShowedParam[0];
            label77.Visible = allParams.bIsShowedParam[1];
            label19.Visible = allParams.bIsShowedParam[1];
            ckbUpCollimationMirror10.Visible = allParams.bIsShowedParam[1];
            lbUpCollimationMirror10.Visible = allParams.bIsShowedParam[1];
            label156.Visible = allParams.bIsShowedParam[2];
            ckbFocusMirror10.Visible = allParams.bIsShowedParam[2];
            lbFocusMirror10.Visible = allParams.bIsShowedParam[2];
            label158.Visible = allParams.bIsShowedParam[3];
            ckbDownProtectMirror10.Visible = allParams.bIsShowedParam[3];
            lbDownProtectMirror10.Visible = allParams.bIsShowedParam[3];
            label81.Visible = allParams.bIsShowedParam[4];
            label20.Visible = allParams.bIsShowedParam[4];
            ckbDownCollimationMirror10.Visible = allParams.bIsShowedParam[4];
            lbDownCollimationMirror10.Visible = allParams.bIsShowedParam[4];
            label153.Visible = allParams.bIsShowedParam[5];
            // The last of the thirty forced-hidden checkboxes (three per group across ten groups)
            // begin here.
            ckbPassGas10.Visible = false;
            lbPassGas10.Visible = allParams.bIsShowedParam[5];
            label152.Visible = allParams.bIsShowedParam[6];
            ckbCuttingGas10.Visible = false;
            lbCuttingGas10.Visible = allParams.bIsShowedParam[6];
            label59.Visible = allParams.bIsShowedParam[7];
            // Once this row is done, all ten groups match the flags, and none of the checkboxes in
            // rows 5 to 7 is visible.
            ckbRisingTemperature10.Visible = false;
            lbRisingTemperature10.Visible = allParams.bIsShowedParam[7];
        }

        /// <summary>
        /// When disposing is true, this releases the components held in the components container.
        /// It then always passes the call on to Form.Dispose so that the base form can release its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is false when this is reached from the finalizer, and managed objects such
            // as the container must not be touched then, so in that case only the base call runs.
            // components is null when the form has no non-visual components to hold.
            if (disposing && (components != null))
            {
                // Disposing the container disposes each component that was added to it.
                components.Dispose();
            }
            // Runs whether or not disposing is true so the base form always gets to clean up. It
            // comes after the container so the base form is torn down last.
            base.Dispose(disposing);
        }
    }
}
