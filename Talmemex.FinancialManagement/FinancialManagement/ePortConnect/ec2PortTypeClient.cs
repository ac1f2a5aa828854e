// Message contracts and client of the ec2PortType service contract in ec2PortType.cs. Only the
// messages that USATCreditHandler builds or reads carry members; the others are empty.
namespace FinancialManagement.ePortConnect {
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    [MessageContract(WrapperName="replenishEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishEncryptedRequest {
        /// <summary>
        /// With IsWrapped true the body is a single replenishEncrypted element in
        /// urn:ec2.usatech.com, and its children are written in ascending Order; username and
        /// password travel in the body of each request rather than as client credentials.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        /// <summary>
        /// tranId and amount are 64-bit values sent exactly as set; nothing here scales, converts
        /// or range-checks them.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public long tranId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public long amount;
        /// <summary>
        /// cardReaderType and decryptedCardDataLen are ints copied from the caller; their accepted
        /// values are decided by the service, not checked here.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public int cardReaderType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public int decryptedCardDataLen;
        /// <summary>
        /// encryptedCardDataHex and ksnHex are strings, so any binary value must already be turned
        /// into text by the caller before it is placed here.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string encryptedCardDataHex;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=8)]
        public string ksnHex;
        /// <summary>
        /// entryType is a free string in the message; no code in this class limits its values.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=9)]
        public string entryType;
        /// <summary>
        /// replenishCardId and replenishConsumerId are longs, the same type as ec2Result.cardId and
        /// ec2Result.consumerId, so an id read from a result can be placed here without narrowing.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=10)]
        public long replenishCardId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=11)]
        public long replenishConsumerId;
        /// <summary>
        /// attributes closes the body, as it does in every request here; ec2Result has a string
        /// field of the same name, and this code parses neither.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=12)]
        public string attributes;
        
        /// <summary>
        /// The parameterless constructor lets a caller fill fields one at a time; any field left
        /// unset is sent with its default, null for strings and 0 for numbers.
        /// </summary>
        public replenishEncryptedRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 12, so a positional call matches wire order; swapping two
        /// longs such as tranId and amount, or replenishCardId and replenishConsumerId, would still
        /// compile.
        /// </summary>
        public replenishEncryptedRequest(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, long replenishCardId, long replenishConsumerId, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.tranId = tranId;
            this.amount = amount;
            this.cardReaderType = cardReaderType;
            this.decryptedCardDataLen = decryptedCardDataLen;
            this.encryptedCardDataHex = encryptedCardDataHex;
            this.ksnHex = ksnHex;
            this.entryType = entryType;
            this.replenishCardId = replenishCardId;
            this.replenishConsumerId = replenishConsumerId;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="replenishEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishEncryptedResponse {
        /// <summary>
        /// The @ prefix lets the keyword return serve as a field name, so the body element is named
        /// return and callers read the result as response.@return.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="replenishPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishPlainRequest {
    }
    
    [MessageContract(WrapperName="replenishPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishPlainResponse {
    }
    
    [MessageContract(WrapperName="getCardInfoEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoEncryptedRequest {
        /// <summary>
        /// This request starts with the same username, password and serialNumber as the others, but
        /// has no tranId or amount, so it carries only card data.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public int cardReaderType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public int decryptedCardDataLen;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public string encryptedCardDataHex;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public string ksnHex;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string entryType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=8)]
        public string attributes;
        
        public getCardInfoEncryptedRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 8; the list matches authEncryptedRequest's constructor with
        /// tranId and amount left out.
        /// </summary>
        public getCardInfoEncryptedRequest(string username, string password, string serialNumber, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.cardReaderType = cardReaderType;
            this.decryptedCardDataLen = decryptedCardDataLen;
            this.encryptedCardDataHex = encryptedCardDataHex;
            this.ksnHex = ksnHex;
            this.entryType = entryType;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="getCardInfoEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoEncryptedResponse {
        /// <summary>
        /// Every response class with members wraps one ec2Result named return, so the code that
        /// reads returnCode and returnMessage can be shared across calls.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="batch", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class batchRequest {
        /// <summary>
        /// batch carries no card data; it refers to a transaction by tranId and amount and adds
        /// tranResult and tranDetails.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        /// <summary>
        /// tranId has the same long type and the same Order 3 as in authEncryptedRequest and
        /// replenishEncryptedRequest.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public long tranId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public long amount;
        /// <summary>
        /// tranResult and tranDetails are free strings whose content is built by the caller; this
        /// class does not parse or check them.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public string tranResult;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public string tranDetails;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string attributes;
        
        public batchRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 7, matching the field declarations above.
        /// </summary>
        public batchRequest(string username, string password, string serialNumber, long tranId, long amount, string tranResult, string tranDetails, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.tranId = tranId;
            this.amount = amount;
            this.tranResult = tranResult;
            this.tranDetails = tranDetails;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="batchResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class batchResponse {
        /// <summary>
        /// The result arrives in the same single ec2Result shape as the other responses.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="getCardInfoPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoPlainRequest {
    }
    
    [MessageContract(WrapperName="getCardInfoPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardInfoPlainResponse {
    }
    
    [MessageContract(WrapperName="tokenizeEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizeEncryptedRequest {
    }
    
    [MessageContract(WrapperName="tokenizeEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizeEncryptedResponse {
    }
    
    [MessageContract(WrapperName="tokenizePlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizePlainRequest {
    }
    
    [MessageContract(WrapperName="tokenizePlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class tokenizePlainResponse {
    }
    
    [MessageContract(WrapperName="processUpdates", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class processUpdatesRequest {
        /// <summary>
        /// processUpdates has no transaction or card fields; after the common three it carries
        /// update and application version values.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        /// <summary>
        /// updateStatus and protocolVersion are ints, and appType and appVersion are strings, all
        /// sent as set without checks.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public int updateStatus;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public int protocolVersion;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public string appType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public string appVersion;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string attributes;
        
        public processUpdatesRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 7, in the same order as the fields.
        /// </summary>
        public processUpdatesRequest(string username, string password, string serialNumber, int updateStatus, int protocolVersion, string appType, string appVersion, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.updateStatus = updateStatus;
            this.protocolVersion = protocolVersion;
            this.appType = appType;
            this.appVersion = appVersion;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="processUpdatesResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class processUpdatesResponse {
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="replenishCash", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishCashRequest {
        /// <summary>
        /// replenishCash has the fields of replenishEncryptedRequest minus cardReaderType,
        /// decryptedCardDataLen, encryptedCardDataHex, ksnHex and entryType.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public long tranId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public long amount;
        /// <summary>
        /// Because five fields are gone, replenishCardId sits at Order 5 here but at Order 10 in
        /// replenishEncryptedRequest, so code that fills both kinds must set fields by name, not by
        /// position.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public long replenishCardId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public long replenishConsumerId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string attributes;
        
        public replenishCashRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 7, so the same values passed to the
        /// replenishEncryptedRequest constructor go in different positions here.
        /// </summary>
        public replenishCashRequest(string username, string password, string serialNumber, long tranId, long amount, long replenishCardId, long replenishConsumerId, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.tranId = tranId;
            this.amount = amount;
            this.replenishCardId = replenishCardId;
            this.replenishConsumerId = replenishConsumerId;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="replenishCashResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class replenishCashResponse {
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="getCardIdPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdPlainRequest {
    }
    
    [MessageContract(WrapperName="getCardIdPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdPlainResponse {
    }
    
    [MessageContract(WrapperName="getCardIdEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdEncryptedRequest {
    }
    
    [MessageContract(WrapperName="getCardIdEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class getCardIdEncryptedResponse {
    }
    
    [MessageContract(WrapperName="cash", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class cashRequest {
    }
    
    [MessageContract(WrapperName="cashResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class cashResponse {
    }
    
    [MessageContract(WrapperName="chargePlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargePlainRequest {
    }
    
    [MessageContract(WrapperName="chargePlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargePlainResponse {
    }
    
    [MessageContract(WrapperName="authEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authEncryptedRequest {
        /// <summary>
        /// authEncrypted has the card fields of getCardInfoEncryptedRequest plus tranId and amount
        /// at Order 3 and 4.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        /// <summary>
        /// tranId is supplied by the caller; nothing in this class generates or tracks transaction
        /// numbers.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public long tranId;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public long amount;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public int cardReaderType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public int decryptedCardDataLen;
        /// <summary>
        /// As in the other encrypted requests, the card data and ksnHex are strings placed in the
        /// body as set.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string encryptedCardDataHex;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=8)]
        public string ksnHex;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=9)]
        public string entryType;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=10)]
        public string attributes;
        
        public authEncryptedRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 10, in the same order as the fields.
        /// </summary>
        public authEncryptedRequest(string username, string password, string serialNumber, long tranId, long amount, int cardReaderType, int decryptedCardDataLen, string encryptedCardDataHex, string ksnHex, string entryType, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.tranId = tranId;
            this.amount = amount;
            this.cardReaderType = cardReaderType;
            this.decryptedCardDataLen = decryptedCardDataLen;
            this.encryptedCardDataHex = encryptedCardDataHex;
            this.ksnHex = ksnHex;
            this.entryType = entryType;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="authEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authEncryptedResponse {
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="chargeEncrypted", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargeEncryptedRequest {
    }
    
    [MessageContract(WrapperName="chargeEncryptedResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class chargeEncryptedResponse {
    }
    
    [MessageContract(WrapperName="uploadFile", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadFileRequest {
        /// <summary>
        /// uploadFile carries a named file with its type, size and content rather than transaction
        /// or card data.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public string username;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=1)]
        public string password;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=2)]
        public string serialNumber;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=3)]
        public string fileName;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=4)]
        public int fileType;
        /// <summary>
        /// fileSize is copied as set and is kept apart from fileContent.Length; neither constructor
        /// compares the two.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=5)]
        public long fileSize;
        /// <summary>
        /// The byte array travels in the XML body as base64 text, which grows it by about a third:
        /// a 3000-byte file becomes 4000 characters.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=6)]
        public byte[] fileContent;
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=7)]
        public string attributes;
        
        public uploadFileRequest() {
        }
        
        /// <summary>
        /// Parameters follow Order 0 to 7; fileContent is stored by reference, so changing the
        /// array after construction but before the call changes what is sent.
        /// </summary>
        public uploadFileRequest(string username, string password, string serialNumber, string fileName, int fileType, long fileSize, byte[] fileContent, string attributes) {
            this.username = username;
            this.password = password;
            this.serialNumber = serialNumber;
            this.fileName = fileName;
            this.fileType = fileType;
            this.fileSize = fileSize;
            this.fileContent = fileContent;
            this.attributes = attributes;
        }
    }
    
    [MessageContract(WrapperName="uploadFileResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadFileResponse {
        /// <summary>
        /// The result of an upload uses the same single ec2Result shape as the other responses.
        /// </summary>
        [MessageBodyMember(Namespace="urn:ec2.usatech.com", Order=0)]
        public ec2Result @return;
    }
    
    [MessageContract(WrapperName="uploadDeviceInfo", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadDeviceInfoRequest {
    }
    
    [MessageContract(WrapperName="uploadDeviceInfoResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class uploadDeviceInfoResponse {
    }
    
    [MessageContract(WrapperName="untokenize", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class untokenizeRequest {
    }
    
    [MessageContract(WrapperName="untokenizeResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class untokenizeResponse {
    }
    
    [MessageContract(WrapperName="authPlain", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authPlainRequest {
    }
    
    [MessageContract(WrapperName="authPlainResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class authPlainResponse {
    }
    
    [MessageContract(WrapperName="retokenize", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class retokenizeRequest {
    }
    
    [MessageContract(WrapperName="retokenizeResponse", WrapperNamespace="urn:ec2.usatech.com", IsWrapped=true)]
    public partial class retokenizeResponse {
    }
    
    /// <summary>
    /// The result of a call: its return code and message, and what the call answers.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ec2.usatech.com")]
    public partial class ec2Result {
        /// <summary>
        /// XmlTypeAttribute puts ec2Result in urn:ec2.usatech.com; as XML its public fields map to
        /// elements in declaration order, and the meaning of each returnCode value is set by the
        /// service, not here.
        /// </summary>
        public int returnCode;
        /// <summary>
        /// returnMessage is text that comes with returnCode; no code here maps one to the other.
        /// </summary>
        public string returnMessage;
        public string cardType;
        public string attributes;
        /// <summary>
        /// consumerId, cardId and balanceAmount are value types, so when a response leaves them out
        /// they read as 0 rather than null, and that cannot be told apart from a real zero.
        /// </summary>
        public long consumerId;
        public long cardId;
        public long balanceAmount;
        /// <summary>
        /// newPassword and newUsername are strings that stay null when the response does not
        /// include them.
        /// </summary>
        public string newPassword;
        public string newUsername;
    }
    
    public partial class ec2PortTypeClient : ClientBase<ec2PortType>, ec2PortType {
        
        /// <summary>
        /// endpointConfigurationName picks a client endpoint from the application's configuration,
        /// and remoteAddress replaces that endpoint's address, so one configured binding can reach
        /// different servers.
        /// </summary>
        public ec2PortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Each member forwards its request to the channel that ClientBase creates the first time
        /// Channel is read and then reuses; after that channel faults, calls on this instance fail
        /// until a new client is made.
        /// </summary>
        public replenishEncryptedResponse replenishEncrypted(replenishEncryptedRequest request) {
            return base.Channel.replenishEncrypted(request);
        }
        
        /// <summary>
        /// The channel's Task is returned as is, so the response or any fault reaches the caller
        /// when it awaits.
        /// </summary>
        public Task<replenishEncryptedResponse> replenishEncryptedAsync(replenishEncryptedRequest request) {
            return base.Channel.replenishEncryptedAsync(request);
        }
        
        /// <summary>
        /// replenishPlainRequest has no body members, so this call sends only the replenishPlain
        /// wrapper element.
        /// </summary>
        public replenishPlainResponse replenishPlain(replenishPlainRequest request) {
            return base.Channel.replenishPlain(request);
        }
        
        public Task<replenishPlainResponse> replenishPlainAsync(replenishPlainRequest request) {
            return base.Channel.replenishPlainAsync(request);
        }
        
        /// <summary>
        /// Sends the getCardInfoEncrypted body built from the request's fields and returns the
        /// wrapper that holds the ec2Result.
        /// </summary>
        public getCardInfoEncryptedResponse getCardInfoEncrypted(getCardInfoEncryptedRequest request) {
            return base.Channel.getCardInfoEncrypted(request);
        }
        
        public Task<getCardInfoEncryptedResponse> getCardInfoEncryptedAsync(getCardInfoEncryptedRequest request) {
            return base.Channel.getCardInfoEncryptedAsync(request);
        }
        
        public batchResponse batch(batchRequest request) {
            return base.Channel.batch(request);
        }
        
        public Task<batchResponse> batchAsync(batchRequest request) {
            return base.Channel.batchAsync(request);
        }
        
        public getCardInfoPlainResponse getCardInfoPlain(getCardInfoPlainRequest request) {
            return base.Channel.getCardInfoPlain(request);
        }
        
        public Task<getCardInfoPlainResponse> getCardInfoPlainAsync(getCardInfoPlainRequest request) {
            return base.Channel.getCardInfoPlainAsync(request);
        }
        
        public tokenizeEncryptedResponse tokenizeEncrypted(tokenizeEncryptedRequest request) {
            return base.Channel.tokenizeEncrypted(request);
        }
        
        public Task<tokenizeEncryptedResponse> tokenizeEncryptedAsync(tokenizeEncryptedRequest request) {
            return base.Channel.tokenizeEncryptedAsync(request);
        }
        
        public tokenizePlainResponse tokenizePlain(tokenizePlainRequest request) {
            return base.Channel.tokenizePlain(request);
        }
        
        public Task<tokenizePlainResponse> tokenizePlainAsync(tokenizePlainRequest request) {
            return base.Channel.tokenizePlainAsync(request);
        }
        
        /// <summary>
        /// Sends the processUpdates body; its answer comes back in the same ec2Result shape as the
        /// transaction calls.
        /// </summary>
        public processUpdatesResponse processUpdates(processUpdatesRequest request) {
            return base.Channel.processUpdates(request);
        }
        
        public Task<processUpdatesResponse> processUpdatesAsync(processUpdatesRequest request) {
            return base.Channel.processUpdatesAsync(request);
        }
        
        /// <summary>
        /// replenishCash uses the same channel as the card calls; only the request's body differs.
        /// </summary>
        public replenishCashResponse replenishCash(replenishCashRequest request) {
            return base.Channel.replenishCash(request);
        }
        
        public Task<replenishCashResponse> replenishCashAsync(replenishCashRequest request) {
            return base.Channel.replenishCashAsync(request);
        }
        
        public getCardIdPlainResponse getCardIdPlain(getCardIdPlainRequest request) {
            return base.Channel.getCardIdPlain(request);
        }
        
        public Task<getCardIdPlainResponse> getCardIdPlainAsync(getCardIdPlainRequest request) {
            return base.Channel.getCardIdPlainAsync(request);
        }
        
        public getCardIdEncryptedResponse getCardIdEncrypted(getCardIdEncryptedRequest request) {
            return base.Channel.getCardIdEncrypted(request);
        }
        
        public Task<getCardIdEncryptedResponse> getCardIdEncryptedAsync(getCardIdEncryptedRequest request) {
            return base.Channel.getCardIdEncryptedAsync(request);
        }
        
        public cashResponse cash(cashRequest request) {
            return base.Channel.cash(request);
        }
        
        public Task<cashResponse> cashAsync(cashRequest request) {
            return base.Channel.cashAsync(request);
        }
        
        public chargePlainResponse chargePlain(chargePlainRequest request) {
            return base.Channel.chargePlain(request);
        }
        
        public Task<chargePlainResponse> chargePlainAsync(chargePlainRequest request) {
            return base.Channel.chargePlainAsync(request);
        }
        
        public authEncryptedResponse authEncrypted(authEncryptedRequest request) {
            return base.Channel.authEncrypted(request);
        }
        
        public Task<authEncryptedResponse> authEncryptedAsync(authEncryptedRequest request) {
            return base.Channel.authEncryptedAsync(request);
        }
        
        public chargeEncryptedResponse chargeEncrypted(chargeEncryptedRequest request) {
            return base.Channel.chargeEncrypted(request);
        }
        
        public Task<chargeEncryptedResponse> chargeEncryptedAsync(chargeEncryptedRequest request) {
            return base.Channel.chargeEncryptedAsync(request);
        }
        
        /// <summary>
        /// The whole fileContent array goes in this one message, so the message size grows with the
        /// file.
        /// </summary>
        public uploadFileResponse uploadFile(uploadFileRequest request) {
            return base.Channel.uploadFile(request);
        }
        
        /// <summary>
        /// Like the other async members, this returns the channel's Task without awaiting it here.
        /// </summary>
        public Task<uploadFileResponse> uploadFileAsync(uploadFileRequest request) {
            return base.Channel.uploadFileAsync(request);
        }
        
        public uploadDeviceInfoResponse uploadDeviceInfo(uploadDeviceInfoRequest request) {
            return base.Channel.uploadDeviceInfo(request);
        }
        
        public Task<uploadDeviceInfoResponse> uploadDeviceInfoAsync(uploadDeviceInfoRequest request) {
            return base.Channel.uploadDeviceInfoAsync(request);
        }
        
        public untokenizeResponse untokenize(untokenizeRequest request) {
            return base.Channel.untokenize(request);
        }
        
        public Task<untokenizeResponse> untokenizeAsync(untokenizeRequest request) {
            return base.Channel.untokenizeAsync(request);
        }
        
        public authPlainResponse authPlain(authPlainRequest request) {
            return base.Channel.authPlain(request);
        }
        
        public Task<authPlainResponse> authPlainAsync(authPlainRequest request) {
            return base.Channel.authPlainAsync(request);
        }
        
        public retokenizeResponse retokenize(retokenizeRequest request) {
            return base.Channel.retokenize(request);
        }
        
        public Task<retokenizeResponse> retokenizeAsync(retokenizeRequest request) {
            return base.Channel.retokenizeAsync(request);
        }
    }
}
