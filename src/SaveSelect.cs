/*
 * Lets the user pick which of up to eight devices' calibration data to save. A caller runs
 * SetConfig with a TestDef, which shows one checked box per device, labelled with its serial
 * number. Check All and Clear All toggle the boxes. Done copies their states into bSaveDev and
 * closes the form, and the caller then reads the flags.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

namespace CybeZo 
{
  public partial class SaveSelect : Form
  {

    /// <summary>
    /// One flag per checkbox slot: index 0 for chkDev1 up to index 7 for chkDev8. SetConfig clears
    /// them and they stay false until Done is clicked, so closing the window another way leaves
    /// them all false.
    /// </summary>
    public bool[] bSaveDev = new bool[8];
    
    public SaveSelect()
    {
      InitializeComponent();

    }

    /// <summary>
    /// Must run before the form is shown; it replaces bSaveDev with a fresh array so flags from an
    /// earlier use don't carry over.
    /// </summary>
    public void SetConfig(TestDef testDef)
    {
      bSaveDev = new bool[8];

      // Every box starts hidden and unchecked so slots beyond the current device count stay out of
      // view.
      chkDev1.Checked = false;
      chkDev1.Visible = false;
      
      chkDev2.Checked = false;
      chkDev2.Visible = false;

      chkDev3.Checked = false;
      chkDev3.Visible = false;
      
      chkDev4.Checked = false;
      chkDev4.Visible = false;

      chkDev5.Checked = false;
      chkDev5.Visible = false;
      
      chkDev6.Checked = false;
      chkDev6.Visible = false;

      chkDev7.Checked = false;
      chkDev7.Visible = false;
      
      chkDev8.Checked = false;
      chkDev8.Visible = false;

      // Device d maps to box d+1; with nNumDev of 3, boxes 1 to 3 show checked with sSerNum[0] to
      // sSerNum[2]. Values of d from 8 up match no branch, so at most eight devices get a box.
      for (int d = 0; d < testDef.nNumDev; d++)
      {

        if (d == 0)
        {
          chkDev1.Checked = true;
          chkDev1.Visible = true;
          chkDev1.Text = testDef.sSerNum[d];

          System.Console.WriteLine("Serial number " + testDef.sSerNum[d]);

        }

        if (d == 1)
        {
          chkDev2.Checked = true;
          chkDev2.Visible = true;
          chkDev2.Text = testDef.sSerNum[d];
        }

        if (d == 2)
        {
          chkDev3.Checked = true;
          chkDev3.Visible = true;
          chkDev3.Text = testDef.sSerNum[d];
        }

        if (d == 3)
        {
          chkDev4.Checked = true;
          chkDev4.Visible = true;
          chkDev4.Text = testDef.sSerNum[d];
        }

        if (d == 4)
        {
          chkDev5.Checked = true;
          chkDev5.Visible = true;
          chkDev5.Text = testDef.sSerNum[d];
        }

        if (d == 5)
        {
          chkDev6.Checked = true;
          chkDev6.Visible = true;
          chkDev6.Text = testDef.sSerNum[d];
        }

        if (d == 6)
        {
          chkDev7.Checked = true;
          chkDev7.Visible = true;
          chkDev7.Text = testDef.sSerNum[d];
        }

        if (d == 7)
        {
          chkDev8.Checked = true;
          chkDev8.Visible = true;
          chkDev8.Text = testDef.sSerNum[d];
        }

      }

    }

    /// <summary>
    /// Only changes Checked; visibility and bSaveDev stay as they are until Done.
    /// </summary>
    private void btnCheckAll_Click(object sender, EventArgs e)
    {

      chkDev1.Checked = true;
      chkDev2.Checked = true;
      chkDev3.Checked = true;
      chkDev4.Checked = true;
      chkDev5.Checked = true;
      chkDev6.Checked = true;
      chkDev7.Checked = true;
      chkDev8.Checked = true;

     }

    private void btnClearAll_Click(object sender, EventArgs e)
    {

      chkDev1.Checked = false;
      chkDev2.Checked = false;
      chkDev3.Checked = false;
      chkDev4.Checked = false;
      chkDev5.Checked = false;
      chkDev6.Checked = false;
      chkDev7.Checked = false;
      chkDev8.Checked = false;

    }

    /// <summary>
    /// Flags are copied only here, right before closing, so the caller sees them set only when the
    /// form ended through Done.
    /// </summary>
    private void btnDone_Click(object sender, EventArgs e)
    {

      bSaveDev[0] = chkDev1.Checked;
      bSaveDev[1] = chkDev2.Checked;
      bSaveDev[2] = chkDev3.Checked;
      bSaveDev[3] = chkDev4.Checked;
      bSaveDev[4] = chkDev5.Checked;
      bSaveDev[5] = chkDev6.Checked;
      bSaveDev[6] = chkDev7.Checked;
      bSaveDev[7] = chkDev8.Checked;

      Close();

    }


  }

}
