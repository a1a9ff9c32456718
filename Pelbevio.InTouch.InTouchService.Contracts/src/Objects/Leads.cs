/*
 * Keeps an ordered list of contacts with a cursor that pages through them one at a time. Position
 * and Current are kept in step by their setters, which clamp the index into the list's bounds.
 * Every add, remove and move goes through the Position setter. Only Contacts is serialized, and
 * after deserialization the cursor is placed on the first contact.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Pelbevio.InTouch.InTouchService.Contracts.Objects
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Leads
    {
        [JsonProperty]
        public Collection<Contact> Contacts { get; private set; } = new Collection<Contact>();

        private Contact current;

        private int position;

        /// <summary>
        /// A new instance starts with one blank contact, so it is not empty.
        /// </summary>
        public Leads() : this(new Contact()) { }

        public Leads(Collection<Contact> contacts)
        {
            foreach (Contact c in contacts)
            {
                this.AddContact(c);
            }

            // AddContact advanced the cursor once per contact; this moves it back to the first
            // one. With an empty collection, Current is null.
            this.Position = 0;
        }

        public Leads(Contact contact)
        {
            this.AddContact(contact);
        }

        public Contact Current
        {
            get => this.current;
            private set
            {
                if (value != null)
                {
                    // A contact not in the list (IndexOf gives -1) maps to position 0.
                    this.position = Math.Min(this.Contacts.Count - 1, Math.Max(0, this.Contacts.IndexOf(value)));
                }
                else
                {
                    this.position = 0;
                }

                this.current = value;
            }
        }

        public int Position
        {
            get => this.position;
            private set
            {
                // Clamps into 0..Count-1. On an empty list Count-1 is -1, so position becomes -1
                // and current null. The next AddContact inserts at Min(0, 0) = 0, and its
                // increment clamps back to 0.
                int pos = Math.Min(this.Contacts.Count - 1, Math.Max(0, value));
                if (this.Contacts.Count > 0)
                {
                    this.current = this.Contacts[pos];
                }
                else
                {
                    this.current = null;
                }

                this.position = pos;
            }
        }

        public bool CanNext => this.Position < this.Contacts.Count - 1;

        public bool CanPrev => this.Position > 0;

        public bool CanRemovePage => this.Contacts.Count > 1;

        public bool IsEmpty => !this.Contacts.Any();

        public void AddContact()
        {
            this.AddContact(new Contact());
        }

        public void AddContact(Contact contact)
        {
            // Inserts right after the cursor and moves onto the new contact. Example: with three
            // contacts and position 1, the new contact goes to index 2 and becomes current, and
            // the old index 2 shifts to 3.
            this.Contacts.Insert(Math.Min(this.Contacts.Count, this.Position + 1), contact);
            this.Position++;
        }

        public void Next()
        {
            // At either end the clamp leaves the position where it is, so stepping past the ends
            // has no effect.
            this.Position++;
        }

        public void Prev()
        {
            this.Position--;
        }

        public void Clear()
        {
            this.Contacts.Clear();
            this.Position = 0;
        }

        public void RemoveContact()
        {
            // Saving the index keeps the cursor on the same slot, which now shows the following
            // contact. Removing the last contact clamps back one place (position 2 of 3 becomes
            // 1). Emptying the list leaves position -1 and Current null.
            int position = this.Position;
            if (this.Contacts.Count > 0)
            {
                this.Contacts.RemoveAt(position);
            }

            this.Position = position;
        }

        [OnDeserializing]
        internal void OnDeserializingMethod(StreamingContext context)
        {
            // Empties the list before Json.NET fills it, so the blank contact added by the
            // parameterless constructor is not kept alongside the deserialized ones.
            this.Contacts.Clear();
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Places the cursor on the first contact. When none were read, Current is null and
            // position is 0.
            this.Current = this.Contacts.FirstOrDefault();
        }
    }
}
