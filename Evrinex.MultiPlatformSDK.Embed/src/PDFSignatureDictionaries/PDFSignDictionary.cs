using System;
using System.Collections.Generic;
using iTextSharp.text.pdf;

namespace Evrinex.MultiPlatformSDK.Embed.PDFSignatureDictionaries
{
    /// <summary>
    /// Custom dictionary to be embedded in the signature visual appearance. 
    /// This feature helps setting more information, as key-value pairs.
    /// </summary>
    public class PDFSignDictionary
    {
        const string ERROR_MSG_DUPLICATE_NAME = "An item with the specified name already exists.";
        const string ERROR_MSG_EMPTY_NULL_NAME = "The specified item name is null or empty.";
        const string ERROR_MSG_INVALID_NAME = "The specified item name does not exist. Invalid name may have been provided.";
        const string ERROR_MSG_KEY_NOT_FOUND = "The custom dictionary does not contain an item with the specified name.";
        const string ERROR_MSG_DIC_NOT_FOUND = "Dictionary not initialized or dictionary reference not found.";

        /// <summary>
        /// Creates a new object of the PDFSignDictionary.
        /// </summary>
        public PDFSignDictionary()
        {
            _items = new Dictionary<string, string>();
        }
        private string _name;
        private Dictionary<string, string> _items = null;
        private string _errorMessage = null;
        private PdfDictionary _customDictionary = null;

        /// <summary>
        /// Sets or returns the name of the custom dictionary being created. This name will appear on the custom field added to the signature visual appearance.
        /// </summary>
        public string Name
        {
            get
            {
                // An empty stored name reads back as null, while whitespace only reads back as an
                // empty string after Trim.
                if (string.IsNullOrEmpty(_name) == true)
                {
                    return null;
                }
                return _name.Trim();
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// Returns the latest error message set during a specific operation.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }

        /// <summary>
        /// Adds a new item to the custom dictionary. 
        /// This method returns false if there is an error during operation. 
        /// Details about unsuccessful operation can be retrieved by reading the property ErrorMessage
        /// </summary>
        /// <param name="name">Provide a non null or non-empty unique name for the parameter.</param>
        /// <param name="value">Provide a value to be associated with the corresponding name parameter.</param>
        public Boolean AddItem(string name, string value)
        {
            // Each call clears the message first, so ErrorMessage only describes the latest
            // operation and is null after a success.
            _errorMessage = null;
            try
            {
                if (string.IsNullOrEmpty(name) == true)
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_NAME);
                }
                name = name.Trim();
                if (_items.ContainsKey(name) == true)
                {
                    throw new ArgumentException(ERROR_MSG_DUPLICATE_NAME);
                }

                // The name goes into _items before the PDF entry is written, so if Put throws the
                // call returns false but _items still holds the name and a retry reports a
                // duplicate.
                _items.Add(name, value);

                if (_customDictionary == null)
                {
                    _customDictionary = new PdfDictionary();
                }
                // The trimmed name becomes the PDF key, so " a " and "a" share one entry; GetItem
                // and RemoveItem trim the same way to find it.
                _customDictionary.Put(new PdfName(name), new PdfString(value, PdfObject.TEXT_UNICODE));

                return true;
            }
            catch (ArgumentException are)
            {
                _errorMessage = are.Message;
                return false;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        ///  Removes the the item from the dictionary with the name property specified. 
        ///  This method returns false if there is an error during operation. 
        ///  Details about unsuccessful operation can be retrieved by reading the property ErrorMessage
        /// </summary>
        /// <param name="name">Provide a custom dictionary entry name to be removed</param>
        public Boolean RemoveItem(string name)
        {
            _errorMessage = null;
            try
            {
                if (string.IsNullOrEmpty(name) == true)
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_NAME);
                }
                name = name.Trim();
                // A fresh object has no PDF dictionary until the first successful AddItem or a
                // call to SetCustomDictionary, so removing before that fails with this message.
                if (_customDictionary == null)
                {
                    throw new Exception(ERROR_MSG_DIC_NOT_FOUND);
                }
                if (_items.ContainsKey(name) == true)
                {
                    _items.Remove(name);
                }
                else
                {
                    throw new Exception(ERROR_MSG_INVALID_NAME);
                }
                // _items and _customDictionary are kept in step here; a dictionary passed to
                // SetCustomDictionary may hold keys that _items lacks, and those cannot be removed
                // through this method.
                _customDictionary.Remove(new PdfName(name));
                return true;
            }
            catch (ArgumentException are)
            {
                _errorMessage = are.Message;
                return false;

            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Retrieves the value of the item from the dictionary with the name property specified. 
        /// This method returns null if the call was not successful. 
        /// Details about unsuccessful call can be retrieved by reading the property ErrorMessage
        /// </summary>
        /// <param name="name">Provide a custom dictionary entry name to return the corresponding value</param>
        public String GetItem(string name)
        {
            _errorMessage = null;
            try
            {
                string value = null;
                if (string.IsNullOrEmpty(name) == true)
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_NAME);
                }
                name = name.Trim();
                PdfName pName = new PdfName(name);
                if (_customDictionary == null)
                {
                    throw new Exception(ERROR_MSG_DIC_NOT_FOUND);
                }
                // GetItem looks only at _customDictionary, not _items, so it can return values
                // that came in through SetCustomDictionary and were never added with AddItem.
                if (_customDictionary.Contains(pName) == false)
                {
                    throw new Exception(ERROR_MSG_KEY_NOT_FOUND);
                }
                // GetAsString gives null when the entry is not a PDF string, and the
                // NullReferenceException that follows is caught below and turned into a null
                // return with its message.
                value = _customDictionary.GetAsString(pName).ToUnicodeString();
                return value;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns the live collection, not a copy, so changes made by the caller skip the checks
        /// in AddItem.
        /// </summary>
        internal Dictionary<string, string> GetItems()
        {
            return _items;
        }

        /// <summary>
        /// Replaces the PDF dictionary without touching _items, so the two collections can hold
        /// different keys after this call.
        /// </summary>
        internal void SetCustomDictionary(PdfDictionary customDictionary)
        {
            _customDictionary = customDictionary;
        }

        internal PdfDictionary GetCustomDictionary()
        {
            return _customDictionary;
        }
    }
}
