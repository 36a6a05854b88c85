/*
 * Network message that asks each receiver to post a Wwise sound on a networked object, named
 * either by event id or by event name. Serialize and Deserialize write and read the net id, number
 * and string in the same order. On receipt, quote sounds are dropped when voicelines are off, and
 * a message whose object is not found is ignored. A zero number and an empty string both mean
 * unset, so each constructor fills only one of them.
 */
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1.Networking
{
    internal class PlaySoundNetworkRequest : INetMessage, ISerializableObject
    {
        NetworkInstanceId charnetID;
        uint soundNum;
        string soundStr;

        /// <summary>
        /// Leaves every field at its default; Deserialize fills them in afterwards.
        /// </summary>
        public PlaySoundNetworkRequest()
        {

        }

        public PlaySoundNetworkRequest(NetworkInstanceId charnetID, uint soundNum)
        {
            this.charnetID = charnetID;
            this.soundNum = soundNum;
            this.soundStr = "";
        }
        public PlaySoundNetworkRequest(NetworkInstanceId charnetID, string soundStr)
        {
            this.charnetID = charnetID;
            this.soundStr = soundStr;
            this.soundNum = 0;
        }

        public void Deserialize(NetworkReader reader)
        {
            charnetID = reader.ReadNetworkId();
            soundNum = reader.ReadUInt32();
            soundStr = reader.ReadString();
        }
        public void OnReceived()
        {
            // The voiceline setting checked is the receiver's, and only the event name is
            // filtered, not the number.
            if (!Constants.Misc.useVoicelines && soundStr.Contains("m4a1_quote"))
                return;

            GameObject bodyObj = Util.FindNetworkObject(charnetID);

            if (!bodyObj)
            {
                return;
            }

            if (this.soundNum != 0)
                AkSoundEngine.PostEvent(this.soundNum, bodyObj);

            if (this.soundStr != "")
                AkSoundEngine.PostEvent(this.soundStr, bodyObj);
        }

        public void Serialize(NetworkWriter writer)
        {
            writer.Write(charnetID);
            writer.Write(soundNum);
            writer.Write(soundStr);
        }
    }
}
