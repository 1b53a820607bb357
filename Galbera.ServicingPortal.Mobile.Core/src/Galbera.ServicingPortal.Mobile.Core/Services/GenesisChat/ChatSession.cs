/*
 * Holds the state of one chat conversation: its participation and chat identifiers, a last
 * activity time passed in at construction, and a growing list of received messages.
 */
using System;
using System.Collections.Generic;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.Services.GenesisChat
{
    public class ChatSession
    {
        public string ParticipationId { get; set; }

        public string ChatId { get; set; }

        public DateTime LastActivityTimeStamp { get; set; }

        public List<Message> Messages { get; set; } = new List<Message>();

        public ChatSession(string participationId, DateTime lastActivityTimeStamp, string chatId)
        {
            ParticipationId = participationId;
            LastActivityTimeStamp = lastActivityTimeStamp;
            ChatId = chatId;
        }

        /// <summary>
        /// Appends in arrival order with no duplicate check. Messages starts as an empty list, so
        /// this works on a fresh session.
        /// </summary>
        public void NewMessageRecieved(List<Message> messages)
        {
            Messages.AddRange(messages);
        }
    }
}
