// Stand-in for the payment service of the ec2PortType contract (SOAP 1.2), the card processor that
// the kiosk's customers pay through, which cannot be had here. It checks no licence or purchase of
// this software. It keeps a ledger from a cards file (JSON: the service's Username and Password,
// optional NewUsername, NewPassword and LastTranId, and Cards, each with its CardData as swiped,
// CardType, Balance in cents, ConsumerId, CardId, FirstName, LastName and Email), and does the work
// of the operations the credit handler calls: card info, authorization holds, batch settlement
// ("S") and cancellation ("C"), replenishing a loyalty card by card and by cash, credential updates
// and file uploads (stored in a folder). A transaction ID not above the device's last one is
// refused, and so are a wrong username or password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using FinancialManagement.ePortConnect;

namespace Stubs.Servers
{
    [ServiceContract(Namespace = "urn:ec2.usatech.com", Name = "ec2PortType")]
    public interface IPaymentServer
    {
        [OperationContract(Action = "urn:getCardInfoEncrypted", ReplyAction = "urn:getCardInfoEncryptedResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        getCardInfoEncryptedResponse getCardInfoEncrypted(getCardInfoEncryptedRequest request);

        [OperationContract(Action = "urn:authEncrypted", ReplyAction = "urn:authEncryptedResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        authEncryptedResponse authEncrypted(authEncryptedRequest request);

        [OperationContract(Action = "urn:batch", ReplyAction = "urn:batchResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        batchResponse batch(batchRequest request);

        [OperationContract(Action = "urn:replenishEncrypted", ReplyAction = "urn:replenishEncryptedResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        replenishEncryptedResponse replenishEncrypted(replenishEncryptedRequest request);

        [OperationContract(Action = "urn:replenishCash", ReplyAction = "urn:replenishCashResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        replenishCashResponse replenishCash(replenishCashRequest request);

        [OperationContract(Action = "urn:processUpdates", ReplyAction = "urn:processUpdatesResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        processUpdatesResponse processUpdates(processUpdatesRequest request);

        [OperationContract(Action = "urn:uploadFile", ReplyAction = "urn:uploadFileResponse")]
        [XmlSerializerFormat(SupportFaults = true)]
        uploadFileResponse uploadFile(uploadFileRequest request);
    }

    [DataContract]
    public class Card
    {
        [DataMember] public string CardData { get; set; }
        [DataMember] public string CardType { get; set; }
        [DataMember] public long Balance { get; set; }
        [DataMember] public long ConsumerId { get; set; }
        [DataMember] public long CardId { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string Email { get; set; }
    }

    [DataContract]
    public class PaymentSettings
    {
        [DataMember] public string Username { get; set; }
        [DataMember] public string Password { get; set; }
        [DataMember] public string NewUsername { get; set; }
        [DataMember] public string NewPassword { get; set; }
        [DataMember] public long LastTranId { get; set; }
        [DataMember] public List<Card> Cards { get; set; }
    }

    /// <summary>An authorization: the amount held on a card, and what was settled of it.</summary>
    public class Hold
    {
        public Card Card;
        public long Amount;
        public long Settled;
        public bool Cancelled;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public class PaymentServer : IPaymentServer
    {
        const int Failed = 0, Ok = 1, Approved = 2, Declined = 3, OkNoUpdate = 5, InvalidCard = 99;
        const string LoyaltyType = "MORE Prepaid";

        public PaymentSettings Settings { get; private set; }
        public Dictionary<long, Hold> Holds { get; } = new Dictionary<long, Hold>();
        private readonly Dictionary<string, long> lastTranIds = new Dictionary<string, long>();
        private readonly string uploadFolder;

        public PaymentServer(string cardsFile, string uploadFolder)
        {
            using (var file = File.OpenRead(cardsFile))
                Settings = (PaymentSettings)new DataContractJsonSerializer(typeof(PaymentSettings)).ReadObject(file);
            this.uploadFolder = uploadFolder;
            Directory.CreateDirectory(uploadFolder);
        }

        private static ec2Result Result(int code, string message)
        {
            return new ec2Result { returnCode = code, returnMessage = message, cardType = "", attributes = "", newPassword = "", newUsername = "" };
        }

        // Answers null when the caller may go on, else the refusal.
        private ec2Result Refusal(string username, string password)
        {
            return username == Settings.Username && password == Settings.Password ? null : Result(Failed, "Invalid username or password");
        }

        private ec2Result Refusal(string username, string password, string serialNumber, long tranId)
        {
            var refusal = Refusal(username, password);
            if (refusal != null)
                return refusal;
            long last;
            if (!lastTranIds.TryGetValue(serialNumber, out last))
                last = Settings.LastTranId;
            if (tranId <= last)
                return Result(Failed, string.Format("Transaction ID {0} is not greater than the previous one ({1})", tranId, last));
            lastTranIds[serialNumber] = tranId;
            return null;
        }

        private Card Find(string cardData)
        {
            return Settings.Cards.FirstOrDefault(c => c.CardData == cardData);
        }

        public getCardInfoEncryptedResponse getCardInfoEncrypted(getCardInfoEncryptedRequest request)
        {
            var result = Refusal(request.username, request.password);
            var card = Find(request.encryptedCardDataHex);
            if (result == null && card == null)
                result = Result(InvalidCard, "Unknown card");
            if (result == null)
            {
                result = Result(Ok, "OK");
                result.cardType = card.CardType;
                result.balanceAmount = card.Balance;
                result.consumerId = card.ConsumerId;
                result.cardId = card.CardId;
                result.attributes = string.Format("firstName={0}\nlastName={1}\nemail={2}\n", card.FirstName, card.LastName, card.Email);
            }
            return new getCardInfoEncryptedResponse { @return = result };
        }

        public authEncryptedResponse authEncrypted(authEncryptedRequest request)
        {
            var result = Refusal(request.username, request.password, request.serialNumber, request.tranId);
            var card = Find(request.encryptedCardDataHex);
            if (result == null && card == null)
                result = Result(InvalidCard, "Unknown card");
            else if (result == null && card.CardType == LoyaltyType && card.Balance < request.amount)
                result = Result(Declined, "Insufficient funds");
            else if (result == null)
            {
                Holds[request.tranId] = new Hold { Card = card, Amount = request.amount };
                result = Result(Approved, "Approved");
            }
            if (card != null)
                result.cardType = card.CardType;
            return new authEncryptedResponse { @return = result };
        }

        public batchResponse batch(batchRequest request)
        {
            var result = Refusal(request.username, request.password);
            Hold hold = Holds.ContainsKey(request.tranId) ? Holds[request.tranId] : null;
            if (result == null && (hold == null || hold.Cancelled || hold.Settled > 0))
                result = Result(Failed, "No open authorization for transaction " + request.tranId);
            else if (result == null && request.tranResult == "C")
            {
                hold.Cancelled = true;
                result = Result(Ok, "Cancelled");
            }
            else if (result == null)
            {
                hold.Settled = Math.Min(request.amount, hold.Amount);
                if (hold.Card.CardType == LoyaltyType)
                    hold.Card.Balance -= hold.Settled;
                result = Result(Approved, "Settled " + hold.Settled);
            }
            return new batchResponse { @return = result };
        }

        public replenishEncryptedResponse replenishEncrypted(replenishEncryptedRequest request)
        {
            var result = Refusal(request.username, request.password, request.serialNumber, request.tranId);
            var payingCard = Find(request.encryptedCardDataHex);
            if (result == null && (payingCard == null || payingCard.CardType == LoyaltyType))
                result = Result(InvalidCard, "The paying card is not a credit card");
            return new replenishEncryptedResponse { @return = result ?? Replenish(request.replenishCardId, request.replenishConsumerId, request.amount) };
        }

        public replenishCashResponse replenishCash(replenishCashRequest request)
        {
            var result = Refusal(request.username, request.password, request.serialNumber, request.tranId);
            return new replenishCashResponse { @return = result ?? Replenish(request.replenishCardId, request.replenishConsumerId, request.amount) };
        }

        private ec2Result Replenish(long cardId, long consumerId, long amount)
        {
            var card = Settings.Cards.FirstOrDefault(c => c.CardId == cardId && c.ConsumerId == consumerId && c.CardType == LoyaltyType);
            if (card == null)
                return Result(InvalidCard, "Unknown loyalty card");
            card.Balance += amount;
            return Result(Ok, "Replenished");
        }

        public processUpdatesResponse processUpdates(processUpdatesRequest request)
        {
            var result = Refusal(request.username, request.password);
            if (result == null)
            {
                result = Result(OkNoUpdate, "No update");
                if (!string.IsNullOrEmpty(Settings.NewUsername) || !string.IsNullOrEmpty(Settings.NewPassword))
                {
                    result = Result(Ok, "Credentials updated");
                    result.newUsername = Settings.NewUsername ?? "";
                    result.newPassword = Settings.NewPassword ?? "";
                    Settings.Username = string.IsNullOrEmpty(Settings.NewUsername) ? Settings.Username : Settings.NewUsername;
                    Settings.Password = string.IsNullOrEmpty(Settings.NewPassword) ? Settings.Password : Settings.NewPassword;
                    Settings.NewUsername = Settings.NewPassword = null;
                }
            }
            return new processUpdatesResponse { @return = result };
        }

        public uploadFileResponse uploadFile(uploadFileRequest request)
        {
            var result = Refusal(request.username, request.password);
            if (result == null)
            {
                File.WriteAllBytes(Path.Combine(uploadFolder, string.Join("_", request.fileName.Split(Path.GetInvalidFileNameChars()))), request.fileContent);
                result = Result(Ok, "Stored");
            }
            return new uploadFileResponse { @return = result };
        }
    }
}
