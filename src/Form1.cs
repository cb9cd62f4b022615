/*
 * Runs one validation pass when the form loads, then closes. It finds or imports a local business
 * info file, connects a remote persistence manager to the server URL held in that file, and
 * compares the file's corporate and workstation fields with the server's rows. Results go to
 * standard output as key:value lines, the markers *Invalid* or *OFFLINE*, and an encrypted copy of
 * the entity cache, for a calling process to read. CheckFile must run before the server work
 * because it fills aWorkstation, which the connection and the queries read.
 */
using IdeaBlade.Util;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using Model;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Validation.Helper_Classes;

namespace Validation
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created by ConnectToValidationServer and used by every query, save and cache export, so
        /// it is null until that method has run.
        /// </summary>
        private PersistenceManager sPersMgr;
        private CorpBusinfo aBusinfo;


        /// <summary>
        /// First workstation entry of aBusinfo; it supplies the ids, names and activation code
        /// compared with the server.
        /// </summary>
        private CorpBusinfoWorkstation aWorkstation;

        

        /// <summary>
        /// Query results; only the row at index 0 of each list is compared.
        /// </summary>
        private EntityList<CorporateInfo> vCorporateInfo;
        private EntityList<CorporateWkst> vCorporateWkst; 

        /// <summary>
        /// Passed to every journal write; only the args constructor sets it, and a bool field
        /// otherwise stays false.
        /// </summary>
        private bool debugConnection;
        
        /// <summary>
        /// Set only inside CreateNewValidationKey, so it is null until a key is generated in this
        /// run.
        /// </summary>
        private string ValidationKey;
        private DateTime LastConnectionTime;

        public Form1()
        {
            InitializeComponent();
        }

        public Form1(string[] args)
        {
            InitializeComponent();
            debugConnection = false;
            // Only arguments starting with debugConnection: are read, e.g. debugConnection:true
            // sets the flag; a value Convert.ToBoolean cannot parse throws during construction.
            foreach (string arg in args)
            {
                if(arg.StartsWith("debugConnection:"))
                {
                    string debugConnectionString = arg.Replace("debugConnection:", "");
                    debugConnection = Convert.ToBoolean(debugConnectionString);
                }
            }
        }

#region Business File Logic
        /// <summary>
        /// Returns true once a business info file exists at the fixed path under the common
        /// application data folder, offering a file dialog import when it is missing; returns
        /// false, after closing the form, when the file fails CheckBusinfo or the import is
        /// declined.
        /// </summary>
        private bool CheckFile()
        {
            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\DaldaRix";
            string permLocation = dirPath + @"\corpBusinfo.dat";

            if (!Directory.Exists(dirPath))
            {
                // Ensures the folder exists so a later File.Copy into it has a target.
                Directory.CreateDirectory(dirPath);
            }
           
            if (File.Exists(permLocation))
            {
                // CheckBusinfo returns null for a file it rejects, which ends validation as
                // invalid.
                aBusinfo =Validation.Helper_Classes.cCorpBusinfo.CheckBusinfo(permLocation);
                if (aBusinfo == null)
                {
                    BusinfoIsInvalid();
                    Close();
                    return false;
                }

                aWorkstation = aBusinfo.Workstation[0];
            }
            else
            {
                string myMessage = "corpBusinfo is not present" + Environment.NewLine;
                myMessage += "Select file to import";
                XtraMessageBox.Show(myMessage);
                if (SelectBusinfoFile(permLocation))
                {
                    if (File.Exists(permLocation)) //Second Check for valid file'
                    {
                        aBusinfo = Validation.Helper_Classes.cCorpBusinfo.CheckBusinfo(permLocation);
                        if (aBusinfo == null)
                        {
                            BusinfoIsInvalid();
                            Close();
                            return false;
                        }

                        aWorkstation = aBusinfo.Workstation[0];
                    }
                }
                else
                {
                    return false;
                }

            }

            return true;

            
        }

        

        /// <summary>
        /// Returns true only when all compared fields match and the cache has been written. A field
        /// mismatch returns false without printing *Invalid*, while an exception prints *Invalid*
        /// and closes the form.
        /// </summary>
        private bool CheckFileAndValidationServer()
        {
            if (CheckFile())
            {
                //Now Validate with Validation Server
                try
                {
                    // Must come first because it creates sPersMgr, which the queries below use.
                    ConnectToValidationServer();

                    vCorporateInfo = new EntityList<CorporateInfo>();
                    RdbQuery aQuery = new RdbQuery(typeof(CorporateInfo));
                    aQuery.AddClause(CorporateInfoDataRow.IdEntityColumn, EntityQueryOp.EQ, aWorkstation.CorporateId);
                    vCorporateInfo.ReplaceRange(sPersMgr.GetEntities<CorporateInfo>(aQuery, IdeaBlade.Persistence.QueryStrategy.Normal));
                    TraceFns.WriteLineIf(true, "Retrieved CorporateInfo Count: " + vCorporateInfo.Count.ToString());

                    vCorporateWkst = new EntityList<CorporateWkst>();
                    RdbQuery aQuery2 = new RdbQuery(typeof(CorporateWkst));
                    aQuery2.AddClause(CorporateWkstDataRow.IdEntityColumn, EntityQueryOp.EQ, aWorkstation.WorkstationId);
                    // Both clauses apply, so a row must match the workstation id and the corporate
                    // id from the local file.
                    aQuery2.AddClause(CorporateWkstDataRow.CorporateIdEntityColumn, EntityQueryOp.EQ, aWorkstation.CorporateId);
                    vCorporateWkst.ReplaceRange(sPersMgr.GetEntities<CorporateWkst>(aQuery2, IdeaBlade.Persistence.QueryStrategy.Normal));
                    TraceFns.WriteLineIf(true, "CorpId: " + aWorkstation.CorporateId + ". WkstId: " + aWorkstation.WorkstationId);
                    TraceFns.WriteLineIf(true, "Retrieved CorporateWkst Count: " + vCorporateWkst.Count.ToString());

                    // With no corporate row returned, control falls through to return false.
                    if (vCorporateInfo.Count > 0)
                    {
                        // Copies the server's URL onto the workstation object;
                        // SendCacheToOutputStream prints this value later.
                        aWorkstation.RemoteBaseUrl = vCorporateInfo[0].RemoteBaseUrl;

                        // The local id is converted to Int64 before being compared with the
                        // server's numeric Id.
                        if (Convert.ToInt64(aWorkstation.CorporateId) != vCorporateInfo[0].Id) { return false; }
                        if (aWorkstation.CorporateName != vCorporateInfo[0].CorporateName) { return false; }
                        if (aWorkstation.ActivateCode != vCorporateInfo[0].ActivateCode) { return false; }



                        if (Convert.ToInt64(aWorkstation.WorkstationId) != vCorporateWkst[0].Id) { return false; }
                        if (aWorkstation.WorkstationName != vCorporateWkst[0].DisplayName) { return false; }

                        string tmpkey = vCorporateWkst[0].ValidationKey;
                        // An empty or null server key causes a new key to be generated and written
                        // into the workstation row.
                        if (tmpkey == "" || tmpkey == null)
                        {
                            CreateNewValidationKey(vCorporateInfo[0], (vCorporateWkst[0]));
                            tmpkey = vCorporateWkst[0].ValidationKey;
                        }
                        // Because ValidationKey is null until CreateNewValidationKey runs, any key
                        // already present on the server differs from it here and leads to key
                        // generation below.
                        if (tmpkey != ValidationKey)
                        {
                            string clrkey = vCorporateWkst[0].ClearKey;
                            if (clrkey == vCorporateWkst[0].ClearKey)
                            {
                                CreateNewValidationKey(vCorporateInfo[0], (vCorporateWkst[0]));                                                         
                            }
                            else
                            {
                                string myMessage = "Invalid Validation Key" + Environment.NewLine;
                                myMessage += "Exiting Program";
                                XtraMessageBox.Show(myMessage);
                                Console.WriteLine("*Invalid*");
                                Close();
                                return false;
                            }
                        }
                        try
                        {
                            // A failed save is only journaled; validation still succeeds and the
                            // cache is still printed.
                            cCompany.WriteValidateToJournal(debugConnection, "Changes made to Validation Entities. Saving Changes.");
                            sPersMgr.SaveChanges(vCorporateInfo);
                        }
                        catch (Exception e)
                        {
                            cCompany.WriteValidateToJournal(debugConnection, "Exception while saving Validation Entity Changes. Message: " + e.Message);
                        }

                        SendCacheToOutputStream(true);                      
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    string eMessage = "Exception found during Validation. Message: " + ex.Message;
                    if (ex.InnerException != null)
                    {
                        // Walks the whole inner exception chain, adding one line per nested
                        // message.
                        for (Exception innerEx = ex.InnerException; innerEx != null;innerEx = innerEx.InnerException)
                        {
                            eMessage += Environment.NewLine;
                            eMessage += "Inner Exception: " + innerEx.Message;
                        }

                    }


                    cCompany.WriteValidateToJournal(debugConnection, "Exception found during Validation. Message: " + ex.Message);
                    XtraMessageBox.Show("Exception found during Validation. Message: " + ex.Message);
                    BusinfoIsInvalid();
                    Close();
                }
            }

            return false;
        }


#endregion


#region Validation Server Methods
        /// <summary>
        /// The remote persistence settings are applied to the global configuration before the
        /// manager is constructed and connected, using the URL from the local file.
        /// </summary>
        private void ConnectToValidationServer()
        {


            cCompany.WriteValidateToJournal(debugConnection, "Checking Validation Server Settings.");
          
            IdeaBladeConfig.Instance.Remoting.RemotePersistenceEnabled = true;
            IdeaBladeConfig.Instance.Remoting.RemoteBaseUrl = aWorkstation.RemoteBaseUrl;

            cCompany.WriteValidateToJournal(debugConnection, "Validation Server Settings set in IdeaBladeConfig Instance.");
            cCompany.WriteValidateToJournal(debugConnection, "Validation Server Url: " + PersistenceService.RemoteBaseURL);
           



            sPersMgr = new PersistenceManager(true);
            sPersMgr.Connect();

            cCompany.WriteValidateToJournal(debugConnection, "Validation PersistenceManager Connected and Logged In.");
        }

        /// <summary>
        /// Concatenates the corporate id, up to five characters of the corporate name (a name "AB"
        /// contributes "AB"), two random numbers, owner name, activation code and the current time,
        /// then MD5-hashes the result. The hash becomes ValidationKey and the row's key, and a
        /// shortened derivative becomes the row's clear key.
        /// </summary>
        private void CreateNewValidationKey(CorporateInfo mCompany, CorporateWkst mStore)
        {
            RandomNumberGenerator rnd = RandomNumberGenerator.Create();

            string corporateName = ((CorporateInfoDataRow)mCompany).CorporateName;
            string myKey = ((CorporateInfoDataRow)mCompany).Id.ToString();
            myKey += corporateName.Substring(0, Math.Min(5, corporateName.Length));
            myKey += NextRandom(rnd).ToString();
            myKey += ((CorporateInfoDataRow)mCompany).OwnerName.ToString();
            myKey += ((CorporateInfoDataRow)mCompany).ActivateCode.ToString();
            myKey += NextRandom(rnd).ToString();
            myKey += DateTime.Now.ToShortTimeString();
            myKey += DateTime.Now.Millisecond.ToString();
            myKey = CryptoFns.MD5HashUTF16ToString(myKey);
            ValidationKey = myKey;
            ((CorporateWkstDataRow)mStore).ValidationKey = myKey;

            // The clear key is the new key DES-encrypted with itself as the key, hashed again, and
            // cut to its first 10 characters.
            string tmpKey = CryptoFns.SimpleDESEncrypt(myKey, myKey);
            tmpKey = CryptoFns.MD5HashUTF16ToString(tmpKey);
            ((CorporateWkstDataRow)mStore).ClearKey = tmpKey.Substring(0, 10);

            try
            {
               
                // Save errors are swallowed, so the key and time are still printed even when the
                // save fails.
                sPersMgr.SaveChanges();
              
            }
            catch
            {

            }
            LastConnectionTime = DateTime.Now;
            // Printed as key:value lines for the process reading standard output.
            SendAttributeToOutputStream("ValidationKey", ValidationKey);
            SendAttributeToOutputStream("LastConnectionTime", LastConnectionTime.ToString());

        }

        /// <summary>
        /// Fills four bytes from the cryptographic generator and masks off the sign bit, so the
        /// result lies in 0..int.MaxValue; bytes reading as -1 become 2147483647.
        /// </summary>
        private static int NextRandom(RandomNumberGenerator rnd)
        {
            byte[] buffer = new byte[4];
            rnd.GetBytes(buffer);
            return BitConverter.ToInt32(buffer, 0) & int.MaxValue;
        }
#endregion

        /// <summary>
        /// Prints the *Invalid* marker read by the calling process, then closes the form.
        /// </summary>
        private void BusinfoIsInvalid()
        {
            Console.WriteLine("*Invalid*");
            Close();
        }

        private void SendAttributeToOutputStream(string pKey, string pValue)
        {

            // For example, ("ValidationKey", "abc") prints ValidationKey:abc.
            string myAttribute = pKey + ":" + pValue;
            Console.WriteLine(myAttribute);
        }
        /// <summary>
        /// Prints the URL and the validity flag first. It then serializes the manager's entity set
        /// to Base64, DES-encrypts it using the workstation activation code as the key, and prints
        /// it after a "Cache Follows" line. Any failure during serialization or encryption prints
        /// *OFFLINE* instead of the cache.
        /// </summary>
        private void SendCacheToOutputStream(bool isValid)
        {
            Console.WriteLine("RemoteBaseUrl:" + aWorkstation.RemoteBaseUrl);
            Console.WriteLine("isValid:" + isValid.ToString());

            try
            {
                MemoryStream original = new MemoryStream();
                sPersMgr.SaveEntitySet(original, true);

                byte[] originalBytes = original.GetBuffer();
                string strOriginalBytes = Convert.ToBase64String(originalBytes);

                string desKey = "FALLBACK_DES_KEY_PLACEHOLDER";
                try
                {
                    // If reading the activation code throws, desKey keeps its initial value and no
                    // ActivateCode line is printed.
                    desKey = aWorkstation.ActivateCode;
                    SendAttributeToOutputStream("ActivateCode", desKey);
                }
                catch
                {

                }
                string encryptedCacheString = CryptoFns.SimpleDESEncrypt(strOriginalBytes, desKey);


                Console.WriteLine("Cache Follows");
                Console.WriteLine(encryptedCacheString);

            }
            catch
            {
                Console.WriteLine("*OFFLINE*");
            }


        }

        /// <summary>
        /// Lets the user pick a .dat file and copies it to destPath. Returns true after a
        /// successful copy or when destPath already exists; otherwise it prints *Invalid*, closes
        /// the form and returns false.
        /// </summary>
        private bool SelectBusinfoFile(string destPath)
        {

            
            try
            {
                // The field is not created in InitializeComponent, so the dialog is built on first
                // use.
                if (openFileDialog1 == null) openFileDialog1 = new OpenFileDialog();
                openFileDialog1.InitialDirectory = @"C:\";
                openFileDialog1.FileName = "corpBusinfo.dat";
                openFileDialog1.Filter = "Dat Files|*.dat";

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        File.Copy(openFileDialog1.FileName, destPath);
                    }
                    catch (Exception ex)
                    {
                        // An existing destination file is recognised by the exception message text
                        // and treated as success; any other copy error ends the program.
                        if (!ex.Message.Contains("The file '" + destPath + "' already exists."))
                        {
                            XtraMessageBox.Show("Error processing file." + Environment.NewLine + "Exiting program");
                            Console.WriteLine("*Invalid*");
                            Close();
                            return false;
                        }
                    }


                    return true;

                }
                else
                {
                    XtraMessageBox.Show("No file selected" + Environment.NewLine + "Exiting program");
                    Console.WriteLine("*Invalid*");
                    Close();
                    return false;
                }

            }
            catch
            {
                XtraMessageBox.Show("Error processing file." + Environment.NewLine + "Exiting program");
                Console.WriteLine("*Invalid*");
                Close();
                return false;
            }
        }

        /// <summary>
        /// Runs the whole validation during load and closes the form whatever the result; the
        /// outcome reaches the caller only through standard output.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            cCompany.WriteValidateToJournal(debugConnection, "Begin Validation");
            
            CheckFileAndValidationServer();
            
            Close();
        }
    }
}
