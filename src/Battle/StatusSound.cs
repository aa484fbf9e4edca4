/*
 * Pairs a status type with its attached sound, serializable for editing.
 */
namespace Battle
{
    using System;
    using UnityEngine;

    [Serializable]
    public class StatusSound
    {
        public StatusTypeEnum statusType;

        public AttachSound sound;
    }
}
