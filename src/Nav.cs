/*
 * Shows a borderless form that lists the steps of a procedure as labels. There are three optional
 * stages, As Received, Calibration and Validation, and each has range and point counters. A worker
 * thread reports progress through SetRange, SetPoint, SetTemp and EnableTemp. Each of these stores
 * its arguments in fields and then uses Invoke to run a matching handler on the UI thread, which
 * updates the labels. HighLight marks the current step or steps with a darker background. Clicking
 * a stage heading toggles that stage, greying or restoring its labels and flipping the matching
 * flag in the TaskList passed to the constructor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CybeZo
{
	/// <summary>
	/// InitializeComponent builds this as a borderless form with a 226 by 533 client area, so it
	/// has no title bar. Its labels sit at fixed coordinates, stacked from top to bottom in step
	/// order.
	/// </summary>
	public class Nav : System.Windows.Forms.Form
	{
		/// <summary>
		/// sGroup and sNegPos carry the target of the latest SetRange or SetPoint call to the
		/// UI-thread handler, because an EventHandler delegate has no room for these arguments.
		/// "Ar", "Cal" or "Val" combined with "Neg" or "Pos" selects one of six labels.
		/// </summary>
		private string sGroup;
		private string sNegPos;
		/// <summary>
		/// These counter values pass from SetRange, SetPoint and SetTemp to their UI handlers. They
		/// are only formatted, never compared with each other, so 5 and 3 would be shown as "5 of
		/// 3".
		/// </summary>
		private int nRangeNo;
		private int nRangeMax;
		private int nPointNo;
		private int nPointMax;
		private int nTempNo;
		private int nTempMax;
		/// <summary>
		/// Holds the visibility wanted for the temperature label; UiEnableTemp reads it on the UI
		/// thread.
		/// </summary>
		private bool bEnableTemp;

        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Owns the tooltip; it is created in the constructor and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Step labels. Each group (Ar, Cal, Val) has a heading, control-pressure on and off steps,
        /// and range and point labels for the negative and positive sides, each with a Current
        /// label beside it showing an "n of m" counter. Ar and Val also have a zero-cal step, while
        /// Cal has the upload step and the temperature label.
        /// </summary>
        private System.Windows.Forms.Label labStart;
        private System.Windows.Forms.Label labSetUp;
        private System.Windows.Forms.Label labAsReceived;
        private System.Windows.Forms.Label labArControlPressureOn;
        private System.Windows.Forms.Label labArZeroCal;
        private System.Windows.Forms.Label labArRangeNeg;
        private System.Windows.Forms.Label labArRangeNegCurrent;
        private System.Windows.Forms.Label labArPointNeg;
        private System.Windows.Forms.Label labArPointNegCurrent;
        private System.Windows.Forms.Label labArRangePos;
        private System.Windows.Forms.Label labArRangePosCurrent;
        private System.Windows.Forms.Label labArPointPos;
        private System.Windows.Forms.Label labArPointPosCurrent;
        private System.Windows.Forms.Label labArControlPressureOff;
        private System.Windows.Forms.Label labCalControlPressureOff;
        private System.Windows.Forms.Label labCalPointPosCurrent;
        private System.Windows.Forms.Label labCalPointPos;
        private System.Windows.Forms.Label labCalRangePosCurrent;
        private System.Windows.Forms.Label labCalRangePos;
        private System.Windows.Forms.Label labCalPointNegCurrent;
        private System.Windows.Forms.Label labCalPointNeg;
        private System.Windows.Forms.Label labCalRangeNegCurrent;
        private System.Windows.Forms.Label labCalRangeNeg;
        private System.Windows.Forms.Label labCalControlPressureOn;
        private System.Windows.Forms.Label labCal;
        private System.Windows.Forms.Label labValControlPressureOff;
        private System.Windows.Forms.Label labValPointPosCurrent;
        private System.Windows.Forms.Label labValPointPos;
        private System.Windows.Forms.Label labValRangePosCurrent;
        private System.Windows.Forms.Label labValRangePos;
        private System.Windows.Forms.Label labValPointNegCurrent;
        private System.Windows.Forms.Label labValPointNeg;
        private System.Windows.Forms.Label labValRangeNegCurrent;
        private System.Windows.Forms.Label labValRangeNeg;
        private System.Windows.Forms.Label labValZeroCal;
        private System.Windows.Forms.Label labValControlPressureOn;
        private System.Windows.Forms.Label labVal;
        private System.Windows.Forms.Label labUpload;
        private System.Windows.Forms.Label labAsReceivedReport;
        private System.Windows.Forms.Label labValidationReport;
        private System.Windows.Forms.Label labSaveData;
        private System.Windows.Forms.Label labEnd;
        private System.Windows.Forms.Label labCalTemp;

        /// <summary>
        /// These are system colour names resolved with Color.FromName. Control and ControlDark are
        /// the backgrounds for idle and highlighted steps, and GrayText and ControlText are the
        /// text colours for disabled and enabled stages.
        /// </summary>
        private string sDeact = "Control";
		private string sAct = "ControlDark";
		private string sDisable = "GrayText";
		private string sEnable = "ControlText";

		/// <summary>
		/// Holds the bAsReceived, bCal and bVal flags. The click handlers read them, and every
		/// enable or disable call writes them.
		/// </summary>
		private TaskList taskList;

		/// <summary>
		/// InitializeComponent must run first, because the tooltip calls below refer to the labels
		/// it creates.
		/// </summary>
		public Nav(TaskList tl)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Storage for if tasks toggled
			taskList = tl;

			// The tooltip is registered with components, so disposing components in Dispose also
			// releases the tooltip.
			components = new System.ComponentModel.Container();
			toolTip = new System.Windows.Forms.ToolTip(components);
			// Start, SetUp, Save Data and End have no Click handler and DisableItem never greys
			// them, so their tooltips only tell the user this.
			toolTip.SetToolTip(this.labStart, "Cannot disable Start");
			toolTip.SetToolTip(this.labSetUp, "Cannot disable SetUp");
			toolTip.SetToolTip(this.labAsReceived, "Click to toggle activation of As Received");
			toolTip.SetToolTip(this.labCal, "Click to toggle activation of Calibration");
			toolTip.SetToolTip(this.labVal, "Click to toggle activation of Validation");
			toolTip.SetToolTip(this.labAsReceivedReport, "Click to toggle activation of As Received Report");
			toolTip.SetToolTip(this.labValidationReport, "Click to toggle activation of Validation Report");
			toolTip.SetToolTip(this.labSaveData, "Cannot disable Save Data");
			toolTip.SetToolTip(this.labEnd, "Cannot disable End");
		}

		/// <summary>
		/// Can be called from a worker thread. It stores the arguments in fields, then
		/// Control.Invoke runs UiSetRange on the UI thread and blocks until it returns. Invoke
		/// throws if the form's window handle does not exist yet.
		/// </summary>
		public void SetRange(string pGroup, string pNegPos, int pRangeNo, int pRangeMax)
		{
			sGroup = pGroup;
			sNegPos = pNegPos;
			nRangeNo = pRangeNo;
			nRangeMax = pRangeMax;
			this.Invoke(new EventHandler(UiSetRange));
		}

		/// <summary>
		/// Writes "n of m" into the Current label chosen by sGroup and sNegPos. For example,
		/// SetRange("Cal", "Pos", 2, 3) sets labCalRangePosCurrent to "2 of 3". A pair that matches
		/// none of the six cases, including null or differently cased text, leaves every label
		/// unchanged.
		/// </summary>
		private void UiSetRange(object o, EventArgs e)
		{
			if (sGroup == "Ar" && sNegPos == "Neg")
			{
				labArRangeNegCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
			if (sGroup == "Ar" && sNegPos == "Pos")
			{
				labArRangePosCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
			if (sGroup == "Cal" && sNegPos == "Neg")
			{
				labCalRangeNegCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
			if (sGroup == "Cal" && sNegPos == "Pos")
			{
				labCalRangePosCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
			if (sGroup == "Val" && sNegPos == "Neg")
			{
				labValRangeNegCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
			if (sGroup == "Val" && sNegPos == "Pos")
			{
				labValRangePosCurrent.Text = nRangeNo.ToString() + " of " + nRangeMax.ToString();
			}
		}

		/// <summary>
		/// Follows the same pattern as SetRange but for the point counters, and leaves the range
		/// labels alone.
		/// </summary>
		public void SetPoint(string pGroup, string pNegPos, int pPointNo, int pPointMax)
		{
			sGroup = pGroup;
			sNegPos = pNegPos;
			nPointNo = pPointNo;
			nPointMax = pPointMax;
			this.Invoke(new EventHandler(UiSetPoint));
		}

		/// <summary>
		/// Example: SetPoint("Ar", "Neg", 4, 9) shows "4 of 9" beside the negative Point label of
		/// the Ar group. Pairs that match no case are ignored.
		/// </summary>
		private void UiSetPoint(object o, EventArgs e)
		{
			if (sGroup == "Ar" && sNegPos == "Neg")
			{
				labArPointNegCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
			if (sGroup == "Ar" && sNegPos == "Pos")
			{
				labArPointPosCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
			if (sGroup == "Cal" && sNegPos == "Neg")
			{
				labCalPointNegCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
			if (sGroup == "Cal" && sNegPos == "Pos")
			{
				labCalPointPosCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
			if (sGroup == "Val" && sNegPos == "Neg")
			{
				labValPointNegCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
			if (sGroup == "Val" && sNegPos == "Pos")
			{
				labValPointPosCurrent.Text = nPointNo.ToString() + " of " + nPointMax.ToString();
			}
		}

		/// <summary>
		/// Marshals the temperature counter to the UI thread in the same way. Only the Cal group
		/// has a temperature label.
		/// </summary>
		public void SetTemp(int pTempNo, int pTempMax)
		{
			nTempNo = pTempNo;
			nTempMax = pTempMax;
			this.Invoke(new EventHandler(UiSetTemp));
		}

		private void UiSetTemp(object o, EventArgs e)
		{
			// With 3 and 7 the label reads "Temperature 3 of 7". The whole text is replaced,
			// including the designer's initial text.
			labCalTemp.Text = "Temperature " + nTempNo.ToString() + " of " + nTempMax.ToString();
		}

		/// <summary>
		/// Shows or hides the temperature label from any thread through Invoke. Hiding keeps the
		/// label's text, so it reappears with the last counter it showed.
		/// </summary>
		public void EnableTemp(bool pEnableTemp)
		{
			bEnableTemp = pEnableTemp;
			this.Invoke(new EventHandler(UiEnableTemp));
		}

		private void UiEnableTemp(object o, EventArgs e)
		{
			if (bEnableTemp)
			{
				labCalTemp.Visible = true;
			}
			else
			{
				labCalTemp.Visible = false;
			}
		}

		/// <summary>
		/// Returns each listed step label to the idle background. Every HighLight overload calls
		/// this first, so after a call only the items named in that call are highlighted.
		/// </summary>
		private void ClearHighLight()
		{
			labStart.BackColor = Color.FromName(sDeact);
			labSetUp.BackColor = Color.FromName(sDeact);
			labAsReceived.BackColor = Color.FromName(sDeact);
			labArControlPressureOn.BackColor = Color.FromName(sDeact);
			labArZeroCal.BackColor = Color.FromName(sDeact);
			labArRangeNeg.BackColor = Color.FromName(sDeact);
			labArRangeNegCurrent.BackColor = Color.FromName(sDeact);
			labArPointNeg.BackColor = Color.FromName(sDeact);
			labArPointNegCurrent.BackColor = Color.FromName(sDeact);
			labArRangePos.BackColor = Color.FromName(sDeact);
			labArRangePosCurrent.BackColor = Color.FromName(sDeact);
			labArPointPos.BackColor = Color.FromName(sDeact);
			labArPointPosCurrent.BackColor = Color.FromName(sDeact);
			labArControlPressureOff.BackColor = Color.FromName(sDeact);
			labAsReceivedReport.BackColor = Color.FromName(sDeact);
			labCal.BackColor = Color.FromName(sDeact);
			labCalControlPressureOn.BackColor = Color.FromName(sDeact);
			labCalRangeNeg.BackColor = Color.FromName(sDeact);
			labCalRangeNegCurrent.BackColor = Color.FromName(sDeact);
			labCalPointNeg.BackColor = Color.FromName(sDeact);
			labCalPointNegCurrent.BackColor = Color.FromName(sDeact);
			labCalRangePos.BackColor = Color.FromName(sDeact);
			labCalRangePosCurrent.BackColor = Color.FromName(sDeact);
			labCalPointPos.BackColor = Color.FromName(sDeact);
			labCalPointPosCurrent.BackColor = Color.FromName(sDeact);
			labCalControlPressureOff.BackColor = Color.FromName(sDeact);
			labUpload.BackColor = Color.FromName(sDeact);
			labVal.BackColor = Color.FromName(sDeact);
			labValControlPressureOn.BackColor = Color.FromName(sDeact);
			labValZeroCal.BackColor = Color.FromName(sDeact);
			labValRangeNeg.BackColor = Color.FromName(sDeact);
			labValRangeNegCurrent.BackColor = Color.FromName(sDeact);
			labValPointNeg.BackColor = Color.FromName(sDeact);
			labValPointNegCurrent.BackColor = Color.FromName(sDeact);
			labValRangePos.BackColor = Color.FromName(sDeact);
			labValRangePosCurrent.BackColor = Color.FromName(sDeact);
			labValPointPos.BackColor = Color.FromName(sDeact);
			labValPointPosCurrent.BackColor = Color.FromName(sDeact);
			labValControlPressureOff.BackColor = Color.FromName(sDeact);
			labValidationReport.BackColor = Color.FromName(sDeact);
			labSaveData.BackColor = Color.FromName(sDeact);
			labEnd.BackColor = Color.FromName(sDeact);
		}

		/// <summary>
		/// Maps a step name to its label and gives that label the active background. Most names
		/// match the label field without its lab prefix, but the two reports use "ArReport" and
		/// "ValReport". An unknown or null name matches nothing and is silently ignored.
		/// </summary>
		private void SetItemHighLight(string sItem1)
		{
			if (sItem1 == "Start")
			{
				labStart.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "SetUp")
			{
				labSetUp.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "AsReceived")
			{
				labAsReceived.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArControlPressureOn")
			{
				labArControlPressureOn.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArZeroCal")
			{
				labArZeroCal.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArRangeNeg")
			{
				labArRangeNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArRangeNegCurrent")
			{
				labArRangeNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArPointNeg")
			{
				labArPointNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArPointNegCurrent")
			{
				labArPointNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArRangePos")
			{
				labArRangePos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArRangePosCurrent")
			{
				labArRangePosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArPointPos")
			{
				labArPointPos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArPointPosCurrent")
			{
				labArPointPosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArControlPressureOff")
			{
				labArControlPressureOff.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "Cal")
			{
				labCal.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalControlPressureOn")
			{
				labCalControlPressureOn.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalRangeNeg")
			{
				labCalRangeNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalRangeNegCurrent")
			{
				labCalRangeNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalPointNeg")
			{
				labCalPointNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalPointNegCurrent")
			{
				labCalPointNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalRangePos")
			{
				labCalRangePos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalRangePosCurrent")
			{
				labCalRangePosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalPointPos")
			{
				labCalPointPos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalPointPosCurrent")
			{
				labCalPointPosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "CalControlPressureOff")
			{
				labCalControlPressureOff.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "Upload")
			{
				labUpload.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "Val")
			{
				labVal.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValControlPressureOn")
			{
				labValControlPressureOn.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValZeroCal")
			{
				labValZeroCal.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValRangeNeg")
			{
				labValRangeNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValRangeNegCurrent")
			{
				labValRangeNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValPointNeg")
			{
				labValPointNeg.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValPointNegCurrent")
			{
				labValPointNegCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValRangePos")
			{
				labValRangePos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValRangePosCurrent")
			{
				labValRangePosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValPointPos")
			{
				labValPointPos.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValPointPosCurrent")
			{
				labValPointPosCurrent.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValControlPressureOff")
			{
				labValControlPressureOff.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ArReport")
			{
				labAsReceivedReport.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "ValReport")
			{
				labValidationReport.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "SaveData")
			{
				labSaveData.BackColor = Color.FromName(sAct);
			}
			if (sItem1 == "End")
			{
				labEnd.BackColor = Color.FromName(sAct);
			}
		}

		/// <summary>
		/// The HighLight overloads take one to five step names, clear all highlights, then mark
		/// each name; naming the same step twice is harmless. They change the labels directly
		/// without Invoke, so they must be called on the UI thread.
		/// </summary>
		public void HighLight(string sItem)
		{
			ClearHighLight();
			SetItemHighLight(sItem);
		}

		/// <summary>
		/// Lights two steps together, for example a range label and its Current counter.
		/// </summary>
		public void HighLight(string sItem1, string sItem2)
		{
			ClearHighLight();
			SetItemHighLight(sItem1);
			SetItemHighLight(sItem2);
		}

		public void HighLight(string sItem1, string sItem2, string sItem3)
		{
			ClearHighLight();
			SetItemHighLight(sItem1);
			SetItemHighLight(sItem2);
			SetItemHighLight(sItem3);
		}

		public void HighLight(string sItem1, string sItem2, string sItem3, string sItem4)
		{
			ClearHighLight();
			SetItemHighLight(sItem1);
			SetItemHighLight(sItem2);
			SetItemHighLight(sItem3);
			SetItemHighLight(sItem4);
		}

		public void HighLight(string sItem1, string sItem2, string sItem3, string sItem4, string sItem5)
		{
			ClearHighLight();
			SetItemHighLight(sItem1);
			SetItemHighLight(sItem2);
			SetItemHighLight(sItem3);
			SetItemHighLight(sItem4);
			SetItemHighLight(sItem5);
		}

		/// <summary>
		/// Restores the text colour of every step and marks all three optional stages to run.
		/// </summary>
		public void EnableAll()
		{
			// Also resets Start, SetUp, Save Data and End, even though DisableItem never greys
			// them, and resets the temperature label.
			labStart.ForeColor = Color.FromName(sEnable);
			labSetUp.ForeColor = Color.FromName(sEnable);
			labAsReceived.ForeColor = Color.FromName(sEnable);
			labArControlPressureOn.ForeColor = Color.FromName(sEnable);
			labArZeroCal.ForeColor = Color.FromName(sEnable);
			labArRangeNeg.ForeColor = Color.FromName(sEnable);
			labArRangeNegCurrent.ForeColor = Color.FromName(sEnable);
			labArPointNeg.ForeColor = Color.FromName(sEnable);
			labArPointNegCurrent.ForeColor = Color.FromName(sEnable);
			labArRangePos.ForeColor = Color.FromName(sEnable);
			labArRangePosCurrent.ForeColor = Color.FromName(sEnable);
			labArPointPos.ForeColor = Color.FromName(sEnable);
			labArPointPosCurrent.ForeColor = Color.FromName(sEnable);
			labArControlPressureOff.ForeColor = Color.FromName(sEnable);
			labAsReceivedReport.ForeColor = Color.FromName(sEnable);
			labCal.ForeColor = Color.FromName(sEnable);
			labCalTemp.ForeColor = Color.FromName(sEnable);
			labCalControlPressureOn.ForeColor = Color.FromName(sEnable);
			labCalRangeNeg.ForeColor = Color.FromName(sEnable);
			labCalRangeNegCurrent.ForeColor = Color.FromName(sEnable);
			labCalPointNeg.ForeColor = Color.FromName(sEnable);
			labCalPointNegCurrent.ForeColor = Color.FromName(sEnable);
			labCalRangePos.ForeColor = Color.FromName(sEnable);
			labCalRangePosCurrent.ForeColor = Color.FromName(sEnable);
			labCalPointPos.ForeColor = Color.FromName(sEnable);
			labCalPointPosCurrent.ForeColor = Color.FromName(sEnable);
			labCalControlPressureOff.ForeColor = Color.FromName(sEnable);
			labUpload.ForeColor = Color.FromName(sEnable);
			labVal.ForeColor = Color.FromName(sEnable);
			labValControlPressureOn.ForeColor = Color.FromName(sEnable);
			labValZeroCal.ForeColor = Color.FromName(sEnable);
			labValRangeNeg.ForeColor = Color.FromName(sEnable);
			labValRangeNegCurrent.ForeColor = Color.FromName(sEnable);
			labValPointNeg.ForeColor = Color.FromName(sEnable);
			labValPointNegCurrent.ForeColor = Color.FromName(sEnable);
			labValRangePos.ForeColor = Color.FromName(sEnable);
			labValRangePosCurrent.ForeColor = Color.FromName(sEnable);
			labValPointPos.ForeColor = Color.FromName(sEnable);
			labValPointPosCurrent.ForeColor = Color.FromName(sEnable);
			labValControlPressureOff.ForeColor = Color.FromName(sEnable);
			labValidationReport.ForeColor = Color.FromName(sEnable);
			labSaveData.ForeColor = Color.FromName(sEnable);
			labEnd.ForeColor = Color.FromName(sEnable);
			// Update taskList
			taskList.bAsReceived = true;
			taskList.bCal = true;
			taskList.bVal = true;
		}

		/// <summary>
		/// Greys every label of one optional stage and clears that stage's flag in taskList.
		/// "AsReceived" also covers the As Received Report, "Cal" covers the upload step and the
		/// temperature label, and "Val" covers the Validation Report. Any other name changes
		/// nothing. Only ForeColor changes, so any current highlight stays in place. Like
		/// HighLight, it must run on the UI thread.
		/// </summary>
		public void DisableItem(string sItem1)
		{
			if (sItem1 == "AsReceived")
			{
				labAsReceived.ForeColor = Color.FromName(sDisable);
				labAsReceived.ForeColor = Color.FromName(sDisable);
				labArControlPressureOn.ForeColor = Color.FromName(sDisable);
				labArZeroCal.ForeColor = Color.FromName(sDisable);
				labArRangeNeg.ForeColor = Color.FromName(sDisable);
				labArRangeNegCurrent.ForeColor = Color.FromName(sDisable);
				labArPointNeg.ForeColor = Color.FromName(sDisable);
				labArPointNegCurrent.ForeColor = Color.FromName(sDisable);
				labArRangePos.ForeColor = Color.FromName(sDisable);
				labArRangePosCurrent.ForeColor = Color.FromName(sDisable);
				labArPointPos.ForeColor = Color.FromName(sDisable);
				labArPointPosCurrent.ForeColor = Color.FromName(sDisable);
				labArControlPressureOff.ForeColor = Color.FromName(sDisable);
				labAsReceivedReport.ForeColor = Color.FromName(sDisable);
				// Update taskList
				taskList.bAsReceived = false;
                // Writes a trace line to standard output, in the As Received case only.
                System.Console.WriteLine("Disable ar");
            }
			// Greying Calibration also greys the upload step and the temperature label, since both
			// belong to this stage.
			if (sItem1 == "Cal")
			{
				labCal.ForeColor = Color.FromName(sDisable);
				labCalControlPressureOn.ForeColor = Color.FromName(sDisable);
				labCalRangeNeg.ForeColor = Color.FromName(sDisable);
				labCalRangeNegCurrent.ForeColor = Color.FromName(sDisable);
				labCalPointNeg.ForeColor = Color.FromName(sDisable);
				labCalPointNegCurrent.ForeColor = Color.FromName(sDisable);
				labCalRangePos.ForeColor = Color.FromName(sDisable);
				labCalRangePosCurrent.ForeColor = Color.FromName(sDisable);
				labCalPointPos.ForeColor = Color.FromName(sDisable);
				labCalPointPosCurrent.ForeColor = Color.FromName(sDisable);
				labCalControlPressureOff.ForeColor = Color.FromName(sDisable);
				labUpload.ForeColor = Color.FromName(sDisable);
				labCalTemp.ForeColor = Color.FromName(sDisable);
				// Update taskList
				taskList.bCal = false;
			}
			if (sItem1 == "Val")
			{
				labVal.ForeColor = Color.FromName(sDisable);
				labValControlPressureOn.ForeColor = Color.FromName(sDisable);
				labValZeroCal.ForeColor = Color.FromName(sDisable);
				labValRangeNeg.ForeColor = Color.FromName(sDisable);
				labValRangeNegCurrent.ForeColor = Color.FromName(sDisable);
				labValPointNeg.ForeColor = Color.FromName(sDisable);
				labValPointNegCurrent.ForeColor = Color.FromName(sDisable);
				labValRangePos.ForeColor = Color.FromName(sDisable);
				labValRangePosCurrent.ForeColor = Color.FromName(sDisable);
				labValPointPos.ForeColor = Color.FromName(sDisable);
				labValPointPosCurrent.ForeColor = Color.FromName(sDisable);
				labValControlPressureOff.ForeColor = Color.FromName(sDisable);
				labValidationReport.ForeColor = Color.FromName(sDisable);
				// Update taskList
				taskList.bVal = false;
			}
		}

		/// <summary>
		/// Mirrors DisableItem. It restores ControlText on the same labels for the named stage and
		/// sets that stage's flag back to true. Unknown names do nothing.
		/// </summary>
		public void EnableItem(string sItem1)
		{
			if (sItem1 == "AsReceived")
			{
				labAsReceived.ForeColor = Color.FromName(sEnable);
				labAsReceived.ForeColor = Color.FromName(sEnable);
				labArControlPressureOn.ForeColor = Color.FromName(sEnable);
				labArZeroCal.ForeColor = Color.FromName(sEnable);
				labArRangeNeg.ForeColor = Color.FromName(sEnable);
				labArRangeNegCurrent.ForeColor = Color.FromName(sEnable);
				labArPointNeg.ForeColor = Color.FromName(sEnable);
				labArPointNegCurrent.ForeColor = Color.FromName(sEnable);
				labArRangePos.ForeColor = Color.FromName(sEnable);
				labArRangePosCurrent.ForeColor = Color.FromName(sEnable);
				labArPointPos.ForeColor = Color.FromName(sEnable);
				labArPointPosCurrent.ForeColor = Color.FromName(sEnable);
				labArControlPressureOff.ForeColor = Color.FromName(sEnable);
				labAsReceivedReport.ForeColor = Color.FromName(sEnable);
				// Update taskList
				taskList.bAsReceived = true;
			}
			if (sItem1 == "Cal")
			{
				labCal.ForeColor = Color.FromName(sEnable);
				labCalControlPressureOn.ForeColor = Color.FromName(sEnable);
				labCalRangeNeg.ForeColor = Color.FromName(sEnable);
				labCalRangeNegCurrent.ForeColor = Color.FromName(sEnable);
				labCalPointNeg.ForeColor = Color.FromName(sEnable);
				labCalPointNegCurrent.ForeColor = Color.FromName(sEnable);
				labCalRangePos.ForeColor = Color.FromName(sEnable);
				labCalRangePosCurrent.ForeColor = Color.FromName(sEnable);
				labCalPointPos.ForeColor = Color.FromName(sEnable);
				labCalPointPosCurrent.ForeColor = Color.FromName(sEnable);
				labCalControlPressureOff.ForeColor = Color.FromName(sEnable);
				labUpload.ForeColor = Color.FromName(sEnable);
				labCalTemp.ForeColor = Color.FromName(sEnable);
				// Update taskList
				taskList.bCal = true;
			}
			if (sItem1 == "Val")
			{
				labVal.ForeColor = Color.FromName(sEnable);
				labValControlPressureOn.ForeColor = Color.FromName(sEnable);
				labValZeroCal.ForeColor = Color.FromName(sEnable);
				labValRangeNeg.ForeColor = Color.FromName(sEnable);
				labValRangeNegCurrent.ForeColor = Color.FromName(sEnable);
				labValPointNeg.ForeColor = Color.FromName(sEnable);
				labValPointNegCurrent.ForeColor = Color.FromName(sEnable);
				labValRangePos.ForeColor = Color.FromName(sEnable);
				labValRangePosCurrent.ForeColor = Color.FromName(sEnable);
				labValPointPos.ForeColor = Color.FromName(sEnable);
				labValPointPosCurrent.ForeColor = Color.FromName(sEnable);
				labValControlPressureOff.ForeColor = Color.FromName(sEnable);
				labValidationReport.ForeColor = Color.FromName(sEnable);
				// Update taskList
				taskList.bVal = true;
			}
		}

        /// <summary>
        /// Clicking a stage heading toggles it. The choice depends on the flag in taskList, not on
        /// the label colour, so the flag alone decides whether the next click disables or enables
        /// the stage.
        /// </summary>
        private void labAsReceived_Click(object sender, EventArgs e)
        {
            if (taskList.bAsReceived == true)
            {
                DisableItem("AsReceived");
            }
            else
            {
                EnableItem("AsReceived");
            }
        }

        /// <summary>
        /// Toggles Calibration in the same way, which also greys or restores the upload and
        /// temperature labels.
        /// </summary>
        private void labCal_Click(object sender, EventArgs e)
        {
            if (taskList.bCal == true)
            {
                DisableItem("Cal");
            }
            else
            {
                EnableItem("Cal");
            }

        }

        /// <summary>
        /// Toggles Validation in the same way, together with its report label.
        /// </summary>
        private void labVal_Click(object sender, EventArgs e)
        {
            if (taskList.bVal == true)
            {
                DisableItem("Val");
            }
            else
            {
                EnableItem("Val");
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
		{
			// Releases components, and with it the tooltip, only when disposing is true, meaning
			// Dispose was called rather than the finalizer. base.Dispose then disposes the labels
			// in the form's Controls collection.
			if( disposing )
			{
				// components holds the tooltip.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates every label with a fixed location and an initial text such as "1 of 9" or
		/// "Temperature 1 of 7", which stays until the matching Set call replaces it. Only the
		/// three stage headings get Click handlers. The temperature label sits on the Calibration
		/// row, to the right of its heading. AutoScaleMode.Font scales these positions with the
		/// system font.
		/// </summary>
		private void InitializeComponent()
		{
            this.labStart = new System.Windows.Forms.Label();
            this.labSetUp = new System.Windows.Forms.Label();
            this.labAsReceived = new System.Windows.Forms.Label();
            this.labArControlPressureOn = new System.Windows.Forms.Label();
            this.labArZeroCal = new System.Windows.Forms.Label();
            this.labArRangeNeg = new System.Windows.Forms.Label();
            this.labArRangeNegCurrent = new System.Windows.Forms.Label();
            this.labArPointNeg = new System.Windows.Forms.Label();
            this.labArPointNegCurrent = new System.Windows.Forms.Label();
            this.labArRangePos = new System.Windows.Forms.Label();
            this.labArRangePosCurrent = new System.Windows.Forms.Label();
            this.labArPointPos = new System.Windows.Forms.Label();
            this.labArPointPosCurrent = new System.Windows.Forms.Label();
            this.labArControlPressureOff = new System.Windows.Forms.Label();
            this.labCalControlPressureOff = new System.Windows.Forms.Label();
            this.labCalPointPosCurrent = new System.Windows.Forms.Label();
            this.labCalPointPos = new System.Windows.Forms.Label();
            this.labCalRangePosCurrent = new System.Windows.Forms.Label();
            this.labCalRangePos = new System.Windows.Forms.Label();
            this.labCalPointNegCurrent = new System.Windows.Forms.Label();
            this.labCalPointNeg = new System.Windows.Forms.Label();
            this.labCalRangeNegCurrent = new System.Windows.Forms.Label();
            this.labCalRangeNeg = new System.Windows.Forms.Label();
            this.labCalControlPressureOn = new System.Windows.Forms.Label();
            this.labCal = new System.Windows.Forms.Label();
            this.labValControlPressureOff = new System.Windows.Forms.Label();
            this.labValPointPosCurrent = new System.Windows.Forms.Label();
            this.labValPointPos = new System.Windows.Forms.Label();
            this.labValRangePosCurrent = new System.Windows.Forms.Label();
            this.labValRangePos = new System.Windows.Forms.Label();
            this.labValPointNegCurrent = new System.Windows.Forms.Label();
            this.labValPointNeg = new System.Windows.Forms.Label();
            this.labValRangeNegCurrent = new System.Windows.Forms.Label();
            this.labValRangeNeg = new System.Windows.Forms.Label();
            this.labValZeroCal = new System.Windows.Forms.Label();
            this.labValControlPressureOn = new System.Windows.Forms.Label();
            this.labVal = new System.Windows.Forms.Label();
            this.labUpload = new System.Windows.Forms.Label();
            this.labAsReceivedReport = new System.Windows.Forms.Label();
            this.labValidationReport = new System.Windows.Forms.Label();
            this.labSaveData = new System.Windows.Forms.Label();
            this.labEnd = new System.Windows.Forms.Label();
            this.labCalTemp = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labStart
            // 
            this.labStart.AutoSize = true;
            this.labStart.BackColor = System.Drawing.SystemColors.Control;
            this.labStart.Location = new System.Drawing.Point(12, 21);
            this.labStart.Name = "labStart";
            this.labStart.Size = new System.Drawing.Size(29, 13);
            this.labStart.TabIndex = 0;
            this.labStart.Text = "Start";
            // 
            // labSetUp
            // 
            this.labSetUp.AutoSize = true;
            this.labSetUp.Location = new System.Drawing.Point(12, 34);
            this.labSetUp.Name = "labSetUp";
            this.labSetUp.Size = new System.Drawing.Size(37, 13);
            this.labSetUp.TabIndex = 1;
            this.labSetUp.Text = "SetUp";
            // 
            // labAsReceived
            // 
            this.labAsReceived.AutoSize = true;
            this.labAsReceived.Location = new System.Drawing.Point(12, 48);
            this.labAsReceived.Name = "labAsReceived";
            this.labAsReceived.Size = new System.Drawing.Size(68, 13);
            this.labAsReceived.TabIndex = 2;
            this.labAsReceived.Text = "As Received";
            this.labAsReceived.Click += new System.EventHandler(this.labAsReceived_Click);
            // 
            // labArControlPressureOn
            // 
            this.labArControlPressureOn.AutoSize = true;
            this.labArControlPressureOn.Location = new System.Drawing.Point(24, 61);
            this.labArControlPressureOn.Name = "labArControlPressureOn";
            this.labArControlPressureOn.Size = new System.Drawing.Size(101, 13);
            this.labArControlPressureOn.TabIndex = 3;
            this.labArControlPressureOn.Text = "Control Pressure On";
            // 
            // labArZeroCal
            // 
            this.labArZeroCal.AutoSize = true;
            this.labArZeroCal.Location = new System.Drawing.Point(24, 74);
            this.labArZeroCal.Name = "labArZeroCal";
            this.labArZeroCal.Size = new System.Drawing.Size(47, 13);
            this.labArZeroCal.TabIndex = 5;
            this.labArZeroCal.Text = "Zero Cal";
            // 
            // labArRangeNeg
            // 
            this.labArRangeNeg.AutoSize = true;
            this.labArRangeNeg.Location = new System.Drawing.Point(24, 87);
            this.labArRangeNeg.Name = "labArRangeNeg";
            this.labArRangeNeg.Size = new System.Drawing.Size(62, 13);
            this.labArRangeNeg.TabIndex = 6;
            this.labArRangeNeg.Text = "Range Neg";
            // 
            // labArRangeNegCurrent
            // 
            this.labArRangeNegCurrent.AutoSize = true;
            this.labArRangeNegCurrent.Location = new System.Drawing.Point(83, 87);
            this.labArRangeNegCurrent.Name = "labArRangeNegCurrent";
            this.labArRangeNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labArRangeNegCurrent.TabIndex = 7;
            this.labArRangeNegCurrent.Text = "1 of 1";
            // 
            // labArPointNeg
            // 
            this.labArPointNeg.AutoSize = true;
            this.labArPointNeg.Location = new System.Drawing.Point(32, 100);
            this.labArPointNeg.Name = "labArPointNeg";
            this.labArPointNeg.Size = new System.Drawing.Size(31, 13);
            this.labArPointNeg.TabIndex = 9;
            this.labArPointNeg.Text = "Point";
            // 
            // labArPointNegCurrent
            // 
            this.labArPointNegCurrent.AutoSize = true;
            this.labArPointNegCurrent.Location = new System.Drawing.Point(59, 100);
            this.labArPointNegCurrent.Name = "labArPointNegCurrent";
            this.labArPointNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labArPointNegCurrent.TabIndex = 10;
            this.labArPointNegCurrent.Text = "1 of 9";
            // 
            // labArRangePos
            // 
            this.labArRangePos.AutoSize = true;
            this.labArRangePos.Location = new System.Drawing.Point(24, 113);
            this.labArRangePos.Name = "labArRangePos";
            this.labArRangePos.Size = new System.Drawing.Size(60, 13);
            this.labArRangePos.TabIndex = 11;
            this.labArRangePos.Text = "Range Pos";
            // 
            // labArRangePosCurrent
            // 
            this.labArRangePosCurrent.AutoSize = true;
            this.labArRangePosCurrent.Location = new System.Drawing.Point(82, 113);
            this.labArRangePosCurrent.Name = "labArRangePosCurrent";
            this.labArRangePosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labArRangePosCurrent.TabIndex = 12;
            this.labArRangePosCurrent.Text = "1 of 1";
            // 
            // labArPointPos
            // 
            this.labArPointPos.AutoSize = true;
            this.labArPointPos.Location = new System.Drawing.Point(32, 127);
            this.labArPointPos.Name = "labArPointPos";
            this.labArPointPos.Size = new System.Drawing.Size(31, 13);
            this.labArPointPos.TabIndex = 13;
            this.labArPointPos.Text = "Point";
            // 
            // labArPointPosCurrent
            // 
            this.labArPointPosCurrent.AutoSize = true;
            this.labArPointPosCurrent.Location = new System.Drawing.Point(60, 127);
            this.labArPointPosCurrent.Name = "labArPointPosCurrent";
            this.labArPointPosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labArPointPosCurrent.TabIndex = 14;
            this.labArPointPosCurrent.Text = "1 of 9";
            // 
            // labArControlPressureOff
            // 
            this.labArControlPressureOff.AutoSize = true;
            this.labArControlPressureOff.Location = new System.Drawing.Point(24, 141);
            this.labArControlPressureOff.Name = "labArControlPressureOff";
            this.labArControlPressureOff.Size = new System.Drawing.Size(101, 13);
            this.labArControlPressureOff.TabIndex = 15;
            this.labArControlPressureOff.Text = "Control Pressure Off";
            // 
            // labCalControlPressureOff
            // 
            this.labCalControlPressureOff.AutoSize = true;
            this.labCalControlPressureOff.Location = new System.Drawing.Point(24, 247);
            this.labCalControlPressureOff.Name = "labCalControlPressureOff";
            this.labCalControlPressureOff.Size = new System.Drawing.Size(101, 13);
            this.labCalControlPressureOff.TabIndex = 30;
            this.labCalControlPressureOff.Text = "Control Pressure Off";
            // 
            // labCalPointPosCurrent
            // 
            this.labCalPointPosCurrent.AutoSize = true;
            this.labCalPointPosCurrent.Location = new System.Drawing.Point(60, 234);
            this.labCalPointPosCurrent.Name = "labCalPointPosCurrent";
            this.labCalPointPosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labCalPointPosCurrent.TabIndex = 29;
            this.labCalPointPosCurrent.Text = "1 of 9";
            // 
            // labCalPointPos
            // 
            this.labCalPointPos.AutoSize = true;
            this.labCalPointPos.Location = new System.Drawing.Point(32, 234);
            this.labCalPointPos.Name = "labCalPointPos";
            this.labCalPointPos.Size = new System.Drawing.Size(31, 13);
            this.labCalPointPos.TabIndex = 28;
            this.labCalPointPos.Text = "Point";
            // 
            // labCalRangePosCurrent
            // 
            this.labCalRangePosCurrent.AutoSize = true;
            this.labCalRangePosCurrent.Location = new System.Drawing.Point(82, 220);
            this.labCalRangePosCurrent.Name = "labCalRangePosCurrent";
            this.labCalRangePosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labCalRangePosCurrent.TabIndex = 27;
            this.labCalRangePosCurrent.Text = "1 of 1";
            // 
            // labCalRangePos
            // 
            this.labCalRangePos.AutoSize = true;
            this.labCalRangePos.Location = new System.Drawing.Point(24, 220);
            this.labCalRangePos.Name = "labCalRangePos";
            this.labCalRangePos.Size = new System.Drawing.Size(60, 13);
            this.labCalRangePos.TabIndex = 26;
            this.labCalRangePos.Text = "Range Pos";
            // 
            // labCalPointNegCurrent
            // 
            this.labCalPointNegCurrent.AutoSize = true;
            this.labCalPointNegCurrent.Location = new System.Drawing.Point(59, 207);
            this.labCalPointNegCurrent.Name = "labCalPointNegCurrent";
            this.labCalPointNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labCalPointNegCurrent.TabIndex = 25;
            this.labCalPointNegCurrent.Text = "1 of 9";
            // 
            // labCalPointNeg
            // 
            this.labCalPointNeg.AutoSize = true;
            this.labCalPointNeg.Location = new System.Drawing.Point(32, 207);
            this.labCalPointNeg.Name = "labCalPointNeg";
            this.labCalPointNeg.Size = new System.Drawing.Size(31, 13);
            this.labCalPointNeg.TabIndex = 24;
            this.labCalPointNeg.Text = "Point";
            // 
            // labCalRangeNegCurrent
            // 
            this.labCalRangeNegCurrent.AutoSize = true;
            this.labCalRangeNegCurrent.Location = new System.Drawing.Point(83, 195);
            this.labCalRangeNegCurrent.Name = "labCalRangeNegCurrent";
            this.labCalRangeNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labCalRangeNegCurrent.TabIndex = 22;
            this.labCalRangeNegCurrent.Text = "1 of 1";
            // 
            // labCalRangeNeg
            // 
            this.labCalRangeNeg.AutoSize = true;
            this.labCalRangeNeg.Location = new System.Drawing.Point(24, 194);
            this.labCalRangeNeg.Name = "labCalRangeNeg";
            this.labCalRangeNeg.Size = new System.Drawing.Size(62, 13);
            this.labCalRangeNeg.TabIndex = 21;
            this.labCalRangeNeg.Text = "Range Neg";
            // 
            // labCalControlPressureOn
            // 
            this.labCalControlPressureOn.AutoSize = true;
            this.labCalControlPressureOn.Location = new System.Drawing.Point(24, 180);
            this.labCalControlPressureOn.Name = "labCalControlPressureOn";
            this.labCalControlPressureOn.Size = new System.Drawing.Size(101, 13);
            this.labCalControlPressureOn.TabIndex = 18;
            this.labCalControlPressureOn.Text = "Control Pressure On";
            // 
            // labCal
            // 
            this.labCal.AutoSize = true;
            this.labCal.Location = new System.Drawing.Point(12, 167);
            this.labCal.Name = "labCal";
            this.labCal.Size = new System.Drawing.Size(56, 13);
            this.labCal.TabIndex = 17;
            this.labCal.Text = "Calibration";
            this.labCal.Click += new System.EventHandler(this.labCal_Click);
            // 
            // labValControlPressureOff
            // 
            this.labValControlPressureOff.AutoSize = true;
            this.labValControlPressureOff.Location = new System.Drawing.Point(24, 369);
            this.labValControlPressureOff.Name = "labValControlPressureOff";
            this.labValControlPressureOff.Size = new System.Drawing.Size(101, 13);
            this.labValControlPressureOff.TabIndex = 45;
            this.labValControlPressureOff.Text = "Control Pressure Off";
            // 
            // labValPointPosCurrent
            // 
            this.labValPointPosCurrent.AutoSize = true;
            this.labValPointPosCurrent.Location = new System.Drawing.Point(60, 354);
            this.labValPointPosCurrent.Name = "labValPointPosCurrent";
            this.labValPointPosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labValPointPosCurrent.TabIndex = 44;
            this.labValPointPosCurrent.Text = "1 of 9";
            // 
            // labValPointPos
            // 
            this.labValPointPos.AutoSize = true;
            this.labValPointPos.Location = new System.Drawing.Point(32, 354);
            this.labValPointPos.Name = "labValPointPos";
            this.labValPointPos.Size = new System.Drawing.Size(31, 13);
            this.labValPointPos.TabIndex = 43;
            this.labValPointPos.Text = "Point";
            // 
            // labValRangePosCurrent
            // 
            this.labValRangePosCurrent.AutoSize = true;
            this.labValRangePosCurrent.Location = new System.Drawing.Point(82, 340);
            this.labValRangePosCurrent.Name = "labValRangePosCurrent";
            this.labValRangePosCurrent.Size = new System.Drawing.Size(34, 13);
            this.labValRangePosCurrent.TabIndex = 42;
            this.labValRangePosCurrent.Text = "1 of 1";
            // 
            // labValRangePos
            // 
            this.labValRangePos.AutoSize = true;
            this.labValRangePos.Location = new System.Drawing.Point(24, 340);
            this.labValRangePos.Name = "labValRangePos";
            this.labValRangePos.Size = new System.Drawing.Size(60, 13);
            this.labValRangePos.TabIndex = 41;
            this.labValRangePos.Text = "Range Pos";
            // 
            // labValPointNegCurrent
            // 
            this.labValPointNegCurrent.AutoSize = true;
            this.labValPointNegCurrent.Location = new System.Drawing.Point(59, 326);
            this.labValPointNegCurrent.Name = "labValPointNegCurrent";
            this.labValPointNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labValPointNegCurrent.TabIndex = 40;
            this.labValPointNegCurrent.Text = "1 of 9";
            // 
            // labValPointNeg
            // 
            this.labValPointNeg.AutoSize = true;
            this.labValPointNeg.Location = new System.Drawing.Point(32, 326);
            this.labValPointNeg.Name = "labValPointNeg";
            this.labValPointNeg.Size = new System.Drawing.Size(31, 13);
            this.labValPointNeg.TabIndex = 39;
            this.labValPointNeg.Text = "Point";
            // 
            // labValRangeNegCurrent
            // 
            this.labValRangeNegCurrent.AutoSize = true;
            this.labValRangeNegCurrent.Location = new System.Drawing.Point(83, 313);
            this.labValRangeNegCurrent.Name = "labValRangeNegCurrent";
            this.labValRangeNegCurrent.Size = new System.Drawing.Size(34, 13);
            this.labValRangeNegCurrent.TabIndex = 37;
            this.labValRangeNegCurrent.Text = "1 of 1";
            // 
            // labValRangeNeg
            // 
            this.labValRangeNeg.AutoSize = true;
            this.labValRangeNeg.Location = new System.Drawing.Point(24, 313);
            this.labValRangeNeg.Name = "labValRangeNeg";
            this.labValRangeNeg.Size = new System.Drawing.Size(62, 13);
            this.labValRangeNeg.TabIndex = 36;
            this.labValRangeNeg.Text = "Range Neg";
            // 
            // labValZeroCal
            // 
            this.labValZeroCal.AutoSize = true;
            this.labValZeroCal.Location = new System.Drawing.Point(24, 300);
            this.labValZeroCal.Name = "labValZeroCal";
            this.labValZeroCal.Size = new System.Drawing.Size(47, 13);
            this.labValZeroCal.TabIndex = 35;
            this.labValZeroCal.Text = "Zero Cal";
            // 
            // labValControlPressureOn
            // 
            this.labValControlPressureOn.AutoSize = true;
            this.labValControlPressureOn.Location = new System.Drawing.Point(24, 287);
            this.labValControlPressureOn.Name = "labValControlPressureOn";
            this.labValControlPressureOn.Size = new System.Drawing.Size(101, 13);
            this.labValControlPressureOn.TabIndex = 33;
            this.labValControlPressureOn.Text = "Control Pressure On";
            // 
            // labVal
            // 
            this.labVal.AutoSize = true;
            this.labVal.Location = new System.Drawing.Point(12, 274);
            this.labVal.Name = "labVal";
            this.labVal.Size = new System.Drawing.Size(53, 13);
            this.labVal.TabIndex = 32;
            this.labVal.Text = "Validation";
            this.labVal.Click += new System.EventHandler(this.labVal_Click);
            // 
            // labUpload
            // 
            this.labUpload.AutoSize = true;
            this.labUpload.Location = new System.Drawing.Point(24, 261);
            this.labUpload.Name = "labUpload";
            this.labUpload.Size = new System.Drawing.Size(184, 13);
            this.labUpload.TabIndex = 47;
            this.labUpload.Text = "Calculate, Upload and Fill New Points";
            // 
            // labAsReceivedReport
            // 
            this.labAsReceivedReport.AutoSize = true;
            this.labAsReceivedReport.Location = new System.Drawing.Point(12, 154);
            this.labAsReceivedReport.Name = "labAsReceivedReport";
            this.labAsReceivedReport.Size = new System.Drawing.Size(103, 13);
            this.labAsReceivedReport.TabIndex = 48;
            this.labAsReceivedReport.Text = "As Received Report";
            // 
            // labValidationReport
            // 
            this.labValidationReport.AutoSize = true;
            this.labValidationReport.Location = new System.Drawing.Point(12, 382);
            this.labValidationReport.Name = "labValidationReport";
            this.labValidationReport.Size = new System.Drawing.Size(88, 13);
            this.labValidationReport.TabIndex = 49;
            this.labValidationReport.Text = "Validation Report";
            // 
            // labSaveData
            // 
            this.labSaveData.AutoSize = true;
            this.labSaveData.Location = new System.Drawing.Point(12, 396);
            this.labSaveData.Name = "labSaveData";
            this.labSaveData.Size = new System.Drawing.Size(113, 13);
            this.labSaveData.TabIndex = 51;
            this.labSaveData.Text = "Issue Save To Device";
            // 
            // labEnd
            // 
            this.labEnd.AutoSize = true;
            this.labEnd.Location = new System.Drawing.Point(12, 410);
            this.labEnd.Name = "labEnd";
            this.labEnd.Size = new System.Drawing.Size(26, 13);
            this.labEnd.TabIndex = 52;
            this.labEnd.Text = "End";
            // 
            // labCalTemp
            // 
            this.labCalTemp.AutoSize = true;
            this.labCalTemp.Location = new System.Drawing.Point(74, 167);
            this.labCalTemp.Name = "labCalTemp";
            this.labCalTemp.Size = new System.Drawing.Size(97, 13);
            this.labCalTemp.TabIndex = 53;
            this.labCalTemp.Text = "Temperature 1 of 7";
            // 
            // Nav
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(226, 533);
            this.Controls.Add(this.labCalTemp);
            this.Controls.Add(this.labEnd);
            this.Controls.Add(this.labSaveData);
            this.Controls.Add(this.labValidationReport);
            this.Controls.Add(this.labAsReceivedReport);
            this.Controls.Add(this.labUpload);
            this.Controls.Add(this.labValControlPressureOff);
            this.Controls.Add(this.labValPointPosCurrent);
            this.Controls.Add(this.labValPointPos);
            this.Controls.Add(this.labValRangePosCurrent);
            this.Controls.Add(this.labValRangePos);
            this.Controls.Add(this.labValPointNegCurrent);
            this.Controls.Add(this.labValPointNeg);
            this.Controls.Add(this.labValRangeNegCurrent);
            this.Controls.Add(this.labValRangeNeg);
            this.Controls.Add(this.labValZeroCal);
            this.Controls.Add(this.labValControlPressureOn);
            this.Controls.Add(this.labVal);
            this.Controls.Add(this.labCalControlPressureOff);
            this.Controls.Add(this.labCalPointPosCurrent);
            this.Controls.Add(this.labCalPointPos);
            this.Controls.Add(this.labCalRangePosCurrent);
            this.Controls.Add(this.labCalRangePos);
            this.Controls.Add(this.labCalPointNegCurrent);
            this.Controls.Add(this.labCalPointNeg);
            this.Controls.Add(this.labCalRangeNegCurrent);
            this.Controls.Add(this.labCalRangeNeg);
            this.Controls.Add(this.labCalControlPressureOn);
            this.Controls.Add(this.labCal);
            this.Controls.Add(this.labArControlPressureOff);
            this.Controls.Add(this.labArPointPosCurrent);
            this.Controls.Add(this.labArPointPos);
            this.Controls.Add(this.labArRangePosCurrent);
            this.Controls.Add(this.labArRangePos);
            this.Controls.Add(this.labArPointNegCurrent);
            this.Controls.Add(this.labArPointNeg);
            this.Controls.Add(this.labArRangeNegCurrent);
            this.Controls.Add(this.labArRangeNeg);
            this.Controls.Add(this.labArZeroCal);
            this.Controls.Add(this.labArControlPressureOn);
            this.Controls.Add(this.labAsReceived);
            this.Controls.Add(this.labSetUp);
            this.Controls.Add(this.labStart);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Nav";
            this.Text = "Nav";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
