/*
 * Slot reward item with an id, sequence probability, name, quantity, two materials and a
 * ProcessReward method.
 */
using UnityEngine;

public interface ISlotItem {
    int SlotItemId { get; set; }
    int SequenceProbability { get; set; }
    string Name { get; set; }
    int quantity { get; set; }
    Material rewardMat { get; set; }
    Material rewardGlow { get; set; }
    void ProcessReward();
}
