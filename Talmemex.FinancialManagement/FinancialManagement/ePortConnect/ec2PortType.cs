namespace FinancialManagement.ePortConnect {
    using System;
    using System.Xml.Serialization;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:ec2.usatech.com", ConfigurationName="ePortConnect.ec2PortType")]
    public interface ec2PortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishEncrypted", ReplyAction="urn:replenishEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        replenishEncryptedResponse replenishEncrypted(replenishEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishEncrypted", ReplyAction="urn:replenishEncryptedResponse")]
        System.Threading.Tasks.Task<replenishEncryptedResponse> replenishEncryptedAsync(replenishEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishPlain", ReplyAction="urn:replenishPlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        replenishPlainResponse replenishPlain(replenishPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishPlain", ReplyAction="urn:replenishPlainResponse")]
        System.Threading.Tasks.Task<replenishPlainResponse> replenishPlainAsync(replenishPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardInfoEncrypted", ReplyAction="urn:getCardInfoEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getCardInfoEncryptedResponse getCardInfoEncrypted(getCardInfoEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardInfoEncrypted", ReplyAction="urn:getCardInfoEncryptedResponse")]
        System.Threading.Tasks.Task<getCardInfoEncryptedResponse> getCardInfoEncryptedAsync(getCardInfoEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:batch", ReplyAction="urn:batchResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        batchResponse batch(batchRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:batch", ReplyAction="urn:batchResponse")]
        System.Threading.Tasks.Task<batchResponse> batchAsync(batchRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardInfoPlain", ReplyAction="urn:getCardInfoPlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getCardInfoPlainResponse getCardInfoPlain(getCardInfoPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardInfoPlain", ReplyAction="urn:getCardInfoPlainResponse")]
        System.Threading.Tasks.Task<getCardInfoPlainResponse> getCardInfoPlainAsync(getCardInfoPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:tokenizeEncrypted", ReplyAction="urn:tokenizeEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        tokenizeEncryptedResponse tokenizeEncrypted(tokenizeEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:tokenizeEncrypted", ReplyAction="urn:tokenizeEncryptedResponse")]
        System.Threading.Tasks.Task<tokenizeEncryptedResponse> tokenizeEncryptedAsync(tokenizeEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:tokenizePlain", ReplyAction="urn:tokenizePlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        tokenizePlainResponse tokenizePlain(tokenizePlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:tokenizePlain", ReplyAction="urn:tokenizePlainResponse")]
        System.Threading.Tasks.Task<tokenizePlainResponse> tokenizePlainAsync(tokenizePlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:processUpdates", ReplyAction="urn:processUpdatesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        processUpdatesResponse processUpdates(processUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:processUpdates", ReplyAction="urn:processUpdatesResponse")]
        System.Threading.Tasks.Task<processUpdatesResponse> processUpdatesAsync(processUpdatesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishCash", ReplyAction="urn:replenishCashResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        replenishCashResponse replenishCash(replenishCashRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:replenishCash", ReplyAction="urn:replenishCashResponse")]
        System.Threading.Tasks.Task<replenishCashResponse> replenishCashAsync(replenishCashRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardIdPlain", ReplyAction="urn:getCardIdPlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getCardIdPlainResponse getCardIdPlain(getCardIdPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardIdPlain", ReplyAction="urn:getCardIdPlainResponse")]
        System.Threading.Tasks.Task<getCardIdPlainResponse> getCardIdPlainAsync(getCardIdPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardIdEncrypted", ReplyAction="urn:getCardIdEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getCardIdEncryptedResponse getCardIdEncrypted(getCardIdEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:getCardIdEncrypted", ReplyAction="urn:getCardIdEncryptedResponse")]
        System.Threading.Tasks.Task<getCardIdEncryptedResponse> getCardIdEncryptedAsync(getCardIdEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cash", ReplyAction="urn:cashResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        cashResponse cash(cashRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cash", ReplyAction="urn:cashResponse")]
        System.Threading.Tasks.Task<cashResponse> cashAsync(cashRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:chargePlain", ReplyAction="urn:chargePlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        chargePlainResponse chargePlain(chargePlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:chargePlain", ReplyAction="urn:chargePlainResponse")]
        System.Threading.Tasks.Task<chargePlainResponse> chargePlainAsync(chargePlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:authEncrypted", ReplyAction="urn:authEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        authEncryptedResponse authEncrypted(authEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:authEncrypted", ReplyAction="urn:authEncryptedResponse")]
        System.Threading.Tasks.Task<authEncryptedResponse> authEncryptedAsync(authEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:chargeEncrypted", ReplyAction="urn:chargeEncryptedResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        chargeEncryptedResponse chargeEncrypted(chargeEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:chargeEncrypted", ReplyAction="urn:chargeEncryptedResponse")]
        System.Threading.Tasks.Task<chargeEncryptedResponse> chargeEncryptedAsync(chargeEncryptedRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadFile", ReplyAction="urn:uploadFileResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        uploadFileResponse uploadFile(uploadFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadFile", ReplyAction="urn:uploadFileResponse")]
        System.Threading.Tasks.Task<uploadFileResponse> uploadFileAsync(uploadFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadDeviceInfo", ReplyAction="urn:uploadDeviceInfoResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        uploadDeviceInfoResponse uploadDeviceInfo(uploadDeviceInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:uploadDeviceInfo", ReplyAction="urn:uploadDeviceInfoResponse")]
        System.Threading.Tasks.Task<uploadDeviceInfoResponse> uploadDeviceInfoAsync(uploadDeviceInfoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:untokenize", ReplyAction="urn:untokenizeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        untokenizeResponse untokenize(untokenizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:untokenize", ReplyAction="urn:untokenizeResponse")]
        System.Threading.Tasks.Task<untokenizeResponse> untokenizeAsync(untokenizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:authPlain", ReplyAction="urn:authPlainResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        authPlainResponse authPlain(authPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:authPlain", ReplyAction="urn:authPlainResponse")]
        System.Threading.Tasks.Task<authPlainResponse> authPlainAsync(authPlainRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:retokenize", ReplyAction="urn:retokenizeResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        retokenizeResponse retokenize(retokenizeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:retokenize", ReplyAction="urn:retokenizeResponse")]
        System.Threading.Tasks.Task<retokenizeResponse> retokenizeAsync(retokenizeRequest request);
    }
}
