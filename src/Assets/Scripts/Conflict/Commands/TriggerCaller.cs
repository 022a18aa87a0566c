using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands
{
    /// <summary>
    /// Keeps, for each TriggerEvent, the responders to ask for a command when that event fires.
    /// Keys compare by modifier and eventType together, so the same eventType with another modifier
    /// has its own list.
    /// </summary>
    public class TriggerCaller
    {
        // ##### Fields ##### //
        

        private Dictionary<TriggerEvent, List<ICommandResponder>> clients = new Dictionary<TriggerEvent, List<ICommandResponder>>();

        /// <summary>
        /// This container of all clients triggered is used to avoid constant reallocation.
        /// </summary>
        private List<ICommandResponder> currentClients = new List<ICommandResponder>(10);

        // ##### Enums ##### //

        public enum Action
        {
            Register,
            Deregister
        }


        // ##### Public API ##### //
        public void ModifyClient(ICommandResponder responder, Action action)
        {
            // Null responders and responders without events are ignored for both Register and
            // Deregister.
            if (responder == null)
            {
                return;
            }

            var events = responder.GetTriggerEvents();

            if (events == null || events.Length == 0)
            {
                return;
            }

            switch (action)
            {
                case Action.Register:
                    RegisterClient(responder, events);
                    break;
                case Action.Deregister:
                    DeregisterClient(responder, events);
                    break;
            }
        }


        private void RegisterClient(ICommandResponder responder, TriggerEvent[] events)
        {
            for (int i = 0; i < events.Length; i++)
            {
                // Events of type None never become keys. CallClients returns early for None, so
                // registering them would have no effect.
                if (events[i].eventType == TriggerEventType.None)
                {
                    continue;
                }

                // Registering the same responder twice for an event adds it twice, and it is then
                // asked twice.
                if (clients.ContainsKey(events[i]))
                {
                    clients[events[i]].Add(responder);
                }
                else
                {
                    clients.Add(events[i], new List<ICommandResponder>() { responder });
                }
            }
        }

        private void DeregisterClient(ICommandResponder responder, TriggerEvent[] events)
        {
            // deregister
            for (int i = 0; i < events.Length; i++)
            {
                if (events[i].eventType == TriggerEventType.None)
                {
                    continue;
                }

                if (clients.ContainsKey(events[i]))
                {
                    // List.Remove drops only the first occurrence. An emptied list stays in the
                    // dictionary, and CallClients then produces no commands for that event.
                    clients[events[i]].Remove(responder);
                }
                else
                {
                    Debug.LogWarning("[ConflictTriggerCaller] Trying to deregister client " + responder + " for trigger " + events[i] + " but no list existing!");
                }
            }
        }

        public void CallClients(TriggerEvent triggerEvent, ITriggerResponderCommand triggerCommand, ConflictData data, ref CommandList commandList)
        {
            if (triggerEvent.eventType == TriggerEventType.None)
            {
                return;
            }

            if (!clients.ContainsKey(triggerEvent))
            {
                return;
            }

            // Works on a copy, so sorting leaves the registered order untouched. Responders that
            // register or deregister while building their command do not change the list being
            // iterated.
            currentClients.AddRange(clients[triggerEvent]);
            SortClients(currentClients, data);

            var tmpCommands = new List<Command>();

            for (int i = 0; i < currentClients.Count; i++)
            {
                tmpCommands.Add(currentClients[i].GetTriggerCommand(data, triggerEvent, triggerCommand));
            }

            // Zero when deregistration has emptied the event's list. In that case nothing is
            // added.
            if (tmpCommands.Count > 0)
            {
                commandList.AddInterruptCommands(tmpCommands);
            }

            // The shared buffer must be empty before the next call, because AddRange appends.
            currentClients.Clear();
        }



        /// <summary>
        /// All clients are sorted by player associations (by players, then player assets, then enemies)
        /// </summary>
        private void SortClients(List<ICommandResponder> list, ConflictData data)
        {
            int prioA, prioB;

            // Sorts ascending by GetSortPrio, so the last target answers first and the last actor
            // second. List.Sort is not stable, so responders with equal priority have no
            // guaranteed order.
            list.Sort(
                delegate (ICommandResponder a, ICommandResponder b)
                {
                    prioA = GetSortPrio(a, data);
                    prioB = GetSortPrio(b, data);

                    if (prioA != prioB)
                    {
                        return prioA.CompareTo(prioB);
                    }

                    return 0;
                }
            );
        }

        /// <returns>0 for target, 1 for actor, 2 for same side as actor, 3 for other side as actor</returns>
        private int GetSortPrio(ICommandResponder t, ConflictData data)
        {
            if (data.LastChangeSet == null)
            {
                return 3; // this should not happen really
            }

            // This is checked before the actor test, so a responder that is both target and actor
            // gets 0.
            if (t == data.LastChangeSet.lastTarget)
            {
                return 0;
            }

            if (t == data.LastChangeSet.lastActor)
            {
                return 1;
            }

            if (data.LastChangeSet.lastActor != null)
            {
                var tToken = t as BoardToken;
                if (tToken.ownerSide == data.LastChangeSet.lastActor.ownerSide)
                {
                    return 2;
                }
            }
            
            return 3;
        }


        // ################################################ \\
        #region Destroy
        // ################################################ \\

        public void ClearAllClients()
        {
            // After this, Deregister calls for earlier responders log the missing-list warning.
            clients.Clear();
        }

        #endregion
    }


    /// <summary>
    /// Struct that is used to trigger an effect of a conflict piece, containing the actual event and when the trigger
    /// should occur (moderator).
    /// 
    /// Structs are not allowed to have a constructor without passing values. Since the default struct is "0" and when serialized means "None" for both, there is an extra value
    /// 
    /// Workaround to remain bckwards compatible: Default instance must not be None, none must have value greater than 0.
    /// </summary>
    [System.Serializable]
    public struct TriggerEvent
    {
        public TriggerEventModifier modifier;
        public TriggerEventType eventType;

        public TriggerEvent(TriggerEventModifier modifier, TriggerEventType eventType)
        {
            this.modifier = modifier;
            this.eventType = eventType;
        }

        // implementations of Equals taken from here: https://github.com/dotnet/runtime/blob/75132bb7b61ee00e3ad55104b347a5c3f30a7413/src/libraries/System.Private.CoreLib/src/System/ValueType.cs#L76
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The type check comes before the unboxing cast, so an object of another type returns
            // false instead of throwing.
            if (!(obj is TriggerEvent))
            {
                return false;
            }
            return Equals((TriggerEvent)(obj));
        }

        public bool Equals(TriggerEvent p)
        {
            return (modifier == p.modifier && eventType == p.eventType);
        }

        public static bool operator ==(TriggerEvent t1, TriggerEvent t2)
        {
            return t1.Equals(t2);
        }

        public static bool operator !=(TriggerEvent t1, TriggerEvent t2)
        {
            return !t1.Equals(t2);
        }


        // overridden for avoiding CS0661, https://stackoverflow.com/questions/371328/why-is-it-important-to-override-gethashcode-when-equals-method-is-overridden
        public override int GetHashCode()
        {
            // Equal events give equal hashes, which dictionary keys require. Example: modifier 2
            // and eventType 5 give 20005.
            return ((int)modifier * 10000 + (int)eventType);
        }
    }

}
