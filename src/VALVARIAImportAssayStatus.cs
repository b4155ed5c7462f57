/*
 * Collects the messages produced while importing an assay and rolls them up into a severity.
 * VALVARIAImportAssayStatus holds one status each for the input summary, pure component and
 * distillation parts. Each part keeps separate message lists for cuts, properties and values, and
 * each list reports an overall type from the messages it holds. All containers are created with
 * their owners and exposed through get-only properties, so callers add to them rather than replace
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAImportAssayStatus
    {
        private VALVARIAImportAssayElementStatusBase _inputSummary = new VALVARIAImportAssayElementStatusBase();
        private VALVARIAImportAssayElementStatusBase _pureComponent = new VALVARIAImportAssayElementStatusBase();
        private VALVARIAImportAssayElementStatusBase _distillation = new VALVARIAImportAssayElementStatusBase();

        public VALVARIAImportAssayElementStatusBase InputSummary
        {
            get { return _inputSummary; }
        }
        public VALVARIAImportAssayElementStatusBase PureComponent
        {
            get { return _pureComponent; }
        }

        public VALVARIAImportAssayElementStatusBase Distillation
        {
            get { return _distillation; }
        }

    }

    public class VALVARIAImportAssayElementStatusBase
    {
        private VALVARIAImportMessageList _cutMessageList = new VALVARIAImportMessageList();
        private VALVARIAImportMessageList _propertyMessageList = new VALVARIAImportMessageList();
        private VALVARIAImportMessageList _valueMessageList = new VALVARIAImportMessageList();

        public VALVARIAImportMessageList CutMessageList
        {
            get { return _cutMessageList; }
        }
        public VALVARIAImportMessageList PropertyMessageList
        {
            get { return _propertyMessageList; }
        }
        public VALVARIAImportMessageList ValueMessageList
        {
            get { return _valueMessageList; }
        }
    }

    public class VALVARIAImportMessageList
    {
        private List<VALVARIAImportMessage> _messages = new List<VALVARIAImportMessage>();
        public List<VALVARIAImportMessage> Messages
        {
            get { return _messages; }
        }

        /// <summary>
        /// Messages keep insertion order, and duplicates are not checked.
        /// </summary>
        public void AddMessage(string name, string messageText, VALVARIAImportMessageType type )
        {
            VALVARIAImportMessage message = new VALVARIAImportMessage(name, messageText, type);
            _messages.Add(message);
        }

        public VALVARIAImportMessageType TotalType
        {
            get
            {
                // Severity ranks error over warning over success: an empty list counts as
                // Successful, and any Errorneous message wins even if warnings come first. A list
                // holding only other types also reports Successful. Example: a Warning followed by
                // an Errorneous message gives Errorneous.
                if (_messages.Count == 0)
                    return VALVARIAImportMessageType.Successful;

                VALVARIAImportMessage firstErrorMessage = _messages.FirstOrDefault(x => x.Type == VALVARIAImportMessageType.Errorneous);
                if (firstErrorMessage != null)
                    return VALVARIAImportMessageType.Errorneous;

                VALVARIAImportMessage firstWarningMessage = _messages.FirstOrDefault(x => x.Type == VALVARIAImportMessageType.Warning);
                if (firstWarningMessage != null)
                    return VALVARIAImportMessageType.Warning;

                return VALVARIAImportMessageType.Successful;
            }
        }
    }

    public class VALVARIAImportMessage
    {
        public VALVARIAImportMessage(string name, string messageText, VALVARIAImportMessageType type)
        {
            Name = name;
            MessageText = messageText;
            Type = type;
        }

        /// <summary>
        /// These properties stay settable, so changing a stored message's Type changes what
        /// TotalType reports on its next read.
        /// </summary>
        public string Name { get; set; }
        public string MessageText { get; set; }
        public VALVARIAImportMessageType Type { get; set; }
    }

    
}
