/*
 * Downloads the EU list of trusted lists, the national trusted lists and certificate revocation
 * lists on a BackgroundWorker while the dialog shows which one is in progress. One constructor
 * takes bare CRL addresses, the other an eIDAS object and a shared list of CRL items; both leave
 * the work to backgroundWorkerCrlRefresh_DoWork, started when the form is shown. The worker saves
 * verified lists, updates the CurrentUser certificate store, may add newly found CRL points to the
 * shared list, then installs each CRL. Between steps it posts the next step to OnRefreshProgress
 * through BeginInvoke, waits for it, checks cancellation and records failed names; the completion
 * handler then reports success or lists the failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;

using Cryptography2.CRLs;
using Cryptography2.eIDAS;
using Cryptography2.TSL;
using System.Net;

namespace CyvoDor
{
  public partial class FormCrlRefresh : Form
  {
    string[]      tslFriendlyNames;
    string[]      crlFriendlyNames;
    string[]      crlDistributionPoints;
    bool          closeAfter;
    /// <summary>
    /// Per-step failure marker: a catch clears it, then the worker records the current name in
    /// notRefreshedCrl and sets it back to true. It stays false only when the outer catch in DoWork
    /// ends the run.
    /// </summary>
    bool          refreshed;
    bool          canceled;
    /// <summary>
    /// Name of the step in progress; failure entries are built from it.
    /// </summary>
    string        currentDistributionPointFriendlyName;
    string        currentDistributionPoint;
    ArrayList     notRefreshedTSL;
    /// <summary>
    /// Collects failures from both phases, each name tagged " (TSL)" or " (CRL)", and is shown to
    /// the user when the run ends.
    /// </summary>
    ArrayList     notRefreshedCrl;
    /// <summary>
    /// One UTC moment passed to every Verify call, so all lists in a run are validated against the
    /// same time.
    /// </summary>
    DateTime      validationDateTime;

    /// <summary>
    /// tsl picks the TSL or CRL wording, count is the total shown in the title, and downloaded is
    /// the step number shown.
    /// </summary>
    private delegate void RefreshProgress (bool tsl, string friendlyName, int count, int downloaded);

    private RefreshProgress refreshProgress;

    /// <summary>
    /// Read by the caller after the dialog closes; FormClosing copies the check box into it, so a
    /// change the user makes during the run is kept.
    /// </summary>
    public bool CloseAfter
    {
      set { closeAfter = value; }
      get { return closeAfter; }
    }

    /// <summary>
    /// True unless the worker finished without a cancellation request.
    /// </summary>
    public bool Canceled
    {
      get { return canceled; }
    }

    private Cryptography2.eIDAS.eIDAS eidas;
    /// <summary>
    /// Items whose SubItems[0] holds a friendly name and SubItems[1] a CRL address. In the eIDAS
    /// constructor this is the caller's own ArrayList, so items the worker adds are visible to the
    /// caller.
    /// </summary>
    private ArrayList                 crlListViewItems;
    /// <summary>
    /// When true, CRL points found in national trusted lists are merged into crlListViewItems
    /// before the CRL phase.
    /// </summary>
    private bool                      tslRefreshCRL;
    private WebProxy                  proxy;

    public FormCrlRefresh (string[] crlDistributionPoints, ref bool closeAfter, WebProxy proxy)
    {
      currentDistributionPointFriendlyName  = String.Empty;
      currentDistributionPoint              = String.Empty;
      notRefreshedTSL                       = new ArrayList();
      notRefreshedCrl                       = new ArrayList();
      validationDateTime                    = DateTime.Now.ToUniversalTime();
      canceled                              = true;

      InitializeComponent();

      this.closeAfter           = closeAfter;

      // The caller's array is copied here. The CRL phase later rebuilds this field from
      // crlListViewItems, which holds the same addresses.
      this.crlDistributionPoints = new string[crlDistributionPoints.Length];
      crlDistributionPoints.CopyTo(this.crlDistributionPoints, 0);
      // Without eIDAS no trusted list is refreshed; the worker refreshes only the CRLs of the given
      // points, each named by its address.
      tslFriendlyNames                        = new string[0];
      crlListViewItems                        = new ArrayList();
      foreach (string point in crlDistributionPoints)
        crlListViewItems.Add(new ListViewItem(new string[] { point, point }));

      refreshProgress                         = new RefreshProgress(OnRefreshProgress);
      // Index 0 needs at least one point; an empty array throws IndexOutOfRangeException here.
      labelFriendlyNameValue.Text             = crlDistributionPoints[0];
      this.proxy                              = proxy;
      checkBoxCloseAfter.Checked              = closeAfter;
    }

    public FormCrlRefresh (eIDAS eidas, ref ArrayList crlListViewItems, bool tslRefreshCRL, ref bool closeAfter, WebProxy proxy)
    {
      currentDistributionPointFriendlyName  = String.Empty;
      currentDistributionPoint              = String.Empty;
      notRefreshedTSL                       = new ArrayList();
      notRefreshedCrl                       = new ArrayList();
      validationDateTime                    = DateTime.Now.ToUniversalTime();
      canceled                              = true;

      InitializeComponent();

      this.closeAfter                         = closeAfter;
      // tslFriendlyNames and the distribution points read later are indexed in step, so
      // index i names the country whose list sits at the same position in TSLDistributionPoints.
      tslFriendlyNames                        = (string[])eidas.TSLCountryCodes.ToArray(typeof(string));
      
      refreshProgress                         = new RefreshProgress(OnRefreshProgress);
      labelFriendlyNameValue.Text             = "EU";
      this.proxy                              = proxy;
      this.eidas                              = eidas;

      this.crlListViewItems                   = crlListViewItems;
      this.tslRefreshCRL                      = tslRefreshCRL;

      validationDateTime                      = DateTime.Now.ToUniversalTime();
      
      // The title counts the LOTL plus one step per country, so three countries give "1 z 4".
      Text                                    = "Aktualizacja TSL 1 z " + (tslFriendlyNames.Length + 1).ToString();
      checkBoxCloseAfter.Checked              = closeAfter;
    }

    private void FormCrlRefreshProgress_Shown (object sender, EventArgs e)
    {
      // The worker posts its progress to the window, so it starts once the window exists.
      backgroundWorkerCrlRefresh.RunWorkerAsync();
    }

    private void FormCrlRefreshProgress_FormClosing (object sender, FormClosingEventArgs e)
    {
      closeAfter  = checkBoxCloseAfter.Checked;
    }

    private void buttonCancel_Click (object sender, EventArgs e)
    {
      // CancelAsync only sets CancellationPending, and the worker checks it after each step's
      // progress update. A download already running therefore finishes, while the form closes at
      // once.
      backgroundWorkerCrlRefresh.CancelAsync();
      Close();
    }
    
    public void OnRefreshProgress (bool tsl, string friendlyName, int count, int downloaded)
    {
      // Runs on the UI thread through BeginInvoke, with the four values packed in the worker's
      // param array.
      Text                            = (tsl) ? string.Format("Aktualizacja TSL {0} z {1}", downloaded, count) : string.Format("Aktualizacja CRL {0} z {1}", downloaded, count);
      labelFriendlyName.Text          = (tsl) ? "Aktualizowany TSL:" : "Aktualizowany CRL:";
      labelFriendlyNameValue.Text     = friendlyName;
    }

    /// <summary>
    /// Runs off the UI thread. Results reach the UI through BeginInvoke calls and through refreshed
    /// and notRefreshedCrl, which RunWorkerCompleted reads.
    /// </summary>
    private void backgroundWorkerCrlRefresh_DoWork (object sender, DoWorkEventArgs e)
    {
      try
      {
        // Must start true: without eIDAS the LOTL block is skipped, and a false value would record
        // EU and every country as failed.
        refreshed                   = true;
        
        OtherTSLPointers otherTSLPointers = null;

        currentDistributionPointFriendlyName   = "EU";
        currentDistributionPoint = Properties.Settings.Default.UrlLOTL;
        // A form made for given CRL distribution points has no eIDAS and skips the trusted lists.
        if (eidas != null)
        try
        {
          // The list of trusted lists is fetched first because each national list is verified
          // against pointers taken from eidas.LOTL; if this fetch or its verification fails,
          // eidas.LOTL keeps whatever it held before.
          TSL lotl = new TSL (new Uri (currentDistributionPoint), proxy);
          // Pointers for territory "EU" are taken from the downloaded list itself and handed to
          // its own Verify call.
          otherTSLPointers = lotl.GetOtherTSLPointersBySchemeTerritory("EU");
          
          if (lotl.Verify(validationDateTime, otherTSLPointers) == TSLVerificationStatus.Valid)
          {
            eidas.LOTL = lotl;
            Cryptography2.eIDAS.eIDAS.SaveLOTLInTSLRepository (eidas.LOTL, ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV);
          }
          else throw new System.Security.Cryptography.CryptographicException("Lista LOTL negatywnie walidowana");
        }
        catch
        {
          refreshed = false;
        }

        Object[] param;
        
        // param is reused for every progress post. The worker waits for each BeginInvoke to
        // complete before it overwrites the array.
        param                       = new object [4];
        param[0]                    = (eidas != null);
        param[1]                    = (eidas != null) ? tslFriendlyNames[0] : crlDistributionPoints[0];
        // With eIDAS, the count is the LOTL plus every country, and the step shown is 2, the first
        // country. Without eIDAS, the title reads CRL 0 of the number of points. An eIDAS object
        // with no countries makes tslFriendlyNames[0] throw, which the outer catch turns into a
        // close without a message.
        param[2]                    = (eidas != null) ? (1 + tslFriendlyNames.Length) : crlDistributionPoints.Length;
        param[3]                    = (eidas != null) ? 2 : 0;

        IAsyncResult result         = this.BeginInvoke(refreshProgress, param);

        // The worker thread blocks on the wait handle until the UI thread has run
        // OnRefreshProgress, so the display is updated before the next download starts.
        while (!result.IsCompleted)
        {
          System.Windows.Forms.Application.DoEvents();
          result.AsyncWaitHandle.WaitOne(System.Threading.Timeout.Infinite, false);
        }

        // On cancellation the worker returns at once, leaving refreshed as it is;
        // RunWorkerCompleted then sees CancellationPending.
        if (backgroundWorkerCrlRefresh.CancellationPending)
          return;
        
        // A failed LOTL marks EU and every country as not refreshed at once. The national lists
        // are still tried against whatever eidas.LOTL held before.
        if (!refreshed)
        {
          notRefreshedCrl.Add("EU (TSL)");
          foreach (string s in tslFriendlyNames)
            notRefreshedCrl.Add(s + " (TSL)");
          
          refreshed = true;
        }
        
        // Without eIDAS this array is empty and the trusted-list phase is skipped.
        Uri[] tslDistributionPoints = (eidas != null) ? (Uri[])eidas.TSLDistributionPoints.ToArray(typeof(Uri)) : new Uri[0];
        for (int i = 0; i < tslDistributionPoints.Length; i++)
        {
          currentDistributionPointFriendlyName   = tslFriendlyNames[i];
          
          try
          {
            // A null address is thrown into the catch like a failed download, so that country is
            // recorded as not refreshed.
            if (tslDistributionPoints[i] != null)
            {
              TSL tsl = new TSL (tslDistributionPoints[i], proxy);
              // Each national list is verified with the pointers that the current eidas.LOTL gives
              // for its country code.
              otherTSLPointers = eidas.LOTL.GetOtherTSLPointersBySchemeTerritory(tslFriendlyNames[i]);

              if (tsl.Verify(validationDateTime, otherTSLPointers) == TSLVerificationStatus.Valid)
              {
                Cryptography2.eIDAS.eIDAS.SaveTSLInTSLRepository(tsl);
                // Each trust service type updates the certificate store and fills crlItems with the CRL
                // distribution points that type yields.
                foreach (TrustServiceType serviceType in Cryptography2.eIDAS.eIDAS.TrustServices)
                {
                  TSPServicesList tspServices = tsl.GetTSPServicesByServiceType(serviceType);
                  ArrayList       crlItems    = new ArrayList();
 
                  Cryptography2.eIDAS.eIDAS.UpdateX509StoreAndCRLDistributionPointsRepository(StoreName.CertificateAuthority, StoreLocation.CurrentUser, tspServices, tslFriendlyNames[i], crlItems);

                  if (tslRefreshCRL)
                  {
                    foreach (ListViewItem item in crlItems)
                    {
                      item.ImageIndex   = 1;
                      bool add          = false;

                      // add becomes true when an item with the same address, compared
                      // case-insensitively, already exists; such items are not added.
                      foreach (ListViewItem listViewItem in crlListViewItems)
                      {
                        add = item.SubItems[1].Text.ToLower().Equals(listViewItem.SubItems[1].Text.ToLower());
                        if (add)
                          break;
                      }

                      if (!add)
                      {
                        // New items get the country prefix. Name keeps this base text, so suffixes
                        // are built from it and never stack.
                        item.Text   = String.Format("[TSL-{0}] {1}", tslFriendlyNames[i], item.Text);
                        item.Name   = item.Text;
                        int suffix  = 0;

                        // Each pass rescans the whole list. A clash renames the item and breaks
                        // out with loop still true; a full pass without a clash leaves loop false
                        // from the last comparison. Example: if "[TSL-DE] CA" and "[TSL-DE] CA
                        // (01)" both exist, the item becomes "(01)", then "(02)".
                        bool loop   = crlListViewItems.Count > 0;
                        while (loop)
                        {
                          foreach (ListViewItem listViewItem in crlListViewItems)
                          {
                            loop = item.Text.Equals(listViewItem.Text);

                            if (loop)
                            {
                              item.Text = String.Format("{0} ({1:D2})", item.Name, ++suffix);
                              break;
                            }
                          }                    
                        }

                        item.Name   = item.Text;
                        crlListViewItems.Add(item);
                      }
                    }
                  }
                }
              } 
              else throw new System.Security.Cryptography.CryptographicException("Lista LOTL negatywnie walidowana");           
            } 
            else throw new System.Security.Cryptography.CryptographicException("Lista LOTL negatywnie walidowana");           
          }
          catch
          {
            refreshed = false;
          }
        
          // Steps count the LOTL as 1 and country i as i + 2, so after country i the next country
          // shows as i + 3. After the last country the title reaches count with an empty name.
          // With three countries, finishing i = 0 shows "3 z 4".
          if (i < tslFriendlyNames.Length - 1)
          {
            param[0]        = true;
            param[1]        = tslFriendlyNames[i + 1];
            param[2]        = 1 + tslFriendlyNames.Length;
            param[3]        = i + 3;
            result          = this.BeginInvoke(refreshProgress, param);
          }
          else
          {
            param[0]        = true;
            param[1]        = string.Empty;
            param[2]        = 1 + tslFriendlyNames.Length;
            param[3]        = i + 2;
            result          = this.BeginInvoke(refreshProgress, param);
          }

          while (!result.IsCompleted)
          {
            System.Windows.Forms.Application.DoEvents();
            result.AsyncWaitHandle.WaitOne(System.Threading.Timeout.Infinite, false);
          }

          if (backgroundWorkerCrlRefresh.CancellationPending)
            return;

          if (!refreshed)
          {
            notRefreshedCrl.Add(currentDistributionPointFriendlyName + " (TSL)");
            refreshed = true;
          }
        }

        // The CRL phase works from crlListViewItems, so it covers the caller's items plus any
        // added above.
        crlFriendlyNames    = new string [crlListViewItems.Count];
        crlDistributionPoints = new string [crlListViewItems.Count];
        ListViewItem[] lvItems = (ListViewItem[])crlListViewItems.ToArray(typeof(ListViewItem));
        for (int i = 0; i < crlListViewItems.Count; i++)
        {
          crlFriendlyNames[i]       = lvItems[i].SubItems[0].Text;
          crlDistributionPoints[i]  = lvItems[i].SubItems[1].Text;
        }
        for (int i = 0; i < crlDistributionPoints.Length; i++)
        {
          currentDistributionPointFriendlyName = crlFriendlyNames[i];
          currentDistributionPoint             = crlDistributionPoints[i];
          try
          {
            // Each CRL is fetched from its address through the proxy and installed into the
            // CurrentUser CertificateAuthority store.
            CRL crl = new CRL (currentDistributionPoint, proxy);
            crl.Install(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
          }
          catch
          {
            refreshed = false;
          }

          // Each step posts i + 1 with the next name, and the last step posts i with an empty
          // name. With three points the titles read CRL 1, 2 and 2 of 3.
          if (i < crlDistributionPoints.Length - 1)
          {
            param[0]        = false;
            param[1]        = crlFriendlyNames[i + 1];
            param[2]        = crlDistributionPoints.Length;
            param[3]        = i + 1;
            result          = this.BeginInvoke(refreshProgress, param);
          }
          else
          {
            param[0]        = false;
            param[1]        = string.Empty;
            param[2]        = crlDistributionPoints.Length;
            param[3]        = i;
            result          = this.BeginInvoke(refreshProgress, param);
          }

          while (!result.IsCompleted)
          {
            System.Windows.Forms.Application.DoEvents();
            result.AsyncWaitHandle.WaitOne(System.Threading.Timeout.Infinite, false);
          }

          if (backgroundWorkerCrlRefresh.CancellationPending)
            return;

          if (!refreshed)
          {
            notRefreshedCrl.Add(currentDistributionPointFriendlyName + " (CRL)");
            refreshed = true;
          }
        }
      }
      catch
      {
        // Any exception outside the per-step catches ends the run with refreshed false, which the
        // completion handler turns into a close without a message.
        refreshed = false;
      }
    }

    private void backgroundWorkerCrlRefresh_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e)
    {
      // canceled starts as true in both constructors and becomes false only here, for a run that
      // was not cancelled, so a form closed before the worker finishes still reports Canceled as true.
      canceled  = backgroundWorkerCrlRefresh.CancellationPending;

      // Reached only when no exception ended the run and no cancellation was requested. Failures
      // of single steps are reported from notRefreshedCrl.
      if (refreshed && !backgroundWorkerCrlRefresh.CancellationPending)
      {
        if (notRefreshedCrl.Count == 0)
        {
          // The check box is read at completion, so ticking it during the run makes a successful
          // run close the form at once.
          if (!checkBoxCloseAfter.Checked)
          {
            progressBarCrlRefresh.Style       = ProgressBarStyle.Blocks;
            Text                              = "Aktualizacja TSL i CRL";
            labelFriendlyNameValue.Text       = string.Empty;
            labelFriendlyName.Text            = "Aktualizacja TSL i CRL zakończona pomyślnie";
            progressBarCrlRefresh.Style       = ProgressBarStyle.Blocks;
            progressBarCrlRefresh.Value       = progressBarCrlRefresh.Maximum;
            buttonCancel.Text                 = "Zamknij";
          }
          else
            Close();
        }
        else
        {
          string text = string.Empty;

          // Each failed name goes on its own line with a "- " prefix, e.g. "\n- DE (TSL)\n- X
          // (CRL)".
          foreach (string s in notRefreshedCrl)
            text = string.Format("{0}\n- {1}", text, s);

          progressBarCrlRefresh.Style       = ProgressBarStyle.Blocks;
          progressBarCrlRefresh.Value       = progressBarCrlRefresh.Maximum;
          Text                              = "Aktualizacja TSL i CRL";
          labelFriendlyNameValue.Text       = string.Empty;
          labelFriendlyName.Text            = "Aktualizacja TSL i CRL nie została zakończona pomyślnie";
          buttonCancel.Text                 = "Zamknij";
          text                              = "Następujące TSL i CRL nie zostały zaktualizowane:" + text + "\r\n\r\nWskazano błędny adres punktu dystrybucji, punkt dystrybucji nie jest dostępny lub brak aktywnego połączenia internetowego.\r\n\r\nSprawdź powyższe informacje i spróbuj ponownie.";
          MessageBox.Show (this, text, "Aktualizacja TSL i CRL", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          // The dialog closes once the user dismisses the message box, so a run with failures
          // never leaves it open.
          Close();
        }
      }
      else
      {
        // A cancellation or a run-ending exception closes the dialog with no message; Canceled is
        // true only in the cancel case.
        Close();
      }
    }
  }
}
