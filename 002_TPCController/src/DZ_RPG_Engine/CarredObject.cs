/*
 * Tracks what a character carries and in which slot, and works out which slots are still free for
 * a new object. CarredByHumanObjects keeps a list of CarredObject entries and sets or clears each
 * carried object's CarredBy link as entries are added or broken. Memory and the InfoAboutObject
 * types only declare stored fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DZ_RPG_Engine
{
    [Serializable]
    public class CarredByHumanObjects
    {
        private List<CarredObject> _allCarringObjects = new List<CarredObject>();
        private RPGGameObject _human;

        public CarredByHumanObjects(RPGGameObject human)
        {
            _human = human;
        }

        public List<CarredObject> AllCarringObjects => _allCarringObjects;

        /// <summary>
        /// Adds the entry and sets CarredBy without consulting GetPosibleCarrings, so it returns
        /// true in every case.
        /// </summary>
        public bool TryCarryObject(CarringType carringType, RPGGameObject rpgGameObject)
        {

            _allCarringObjects.Add(new CarredObject(carringType, rpgGameObject));

            rpgGameObject.CarredBy = _human;
            return true;
        }

        /// <summary>
        /// Finds the first entry that holds this exact object reference. If none matches it returns
        /// false and changes nothing; otherwise it removes the entry and clears the object's
        /// CarredBy.
        /// </summary>
        public bool Breake(RPGGameObject rpgGameObject)
        {
            CarredObject carredObj=null;
            foreach(CarredObject carredObject in _allCarringObjects)
            {
                if(rpgGameObject == carredObject.CarredRPGGameObject)
                {
                    carredObj = carredObject;
                    break;
                }
            }
            if(carredObj==null)
            {
                return false;
            }

            _allCarringObjects.Remove(carredObj);
            carredObj.CarredRPGGameObject.CarredBy = null;
            return true;
        }

        /// <summary>
        /// Keeps each slot type the object offers that does not clash with any carried entry. The
        /// same slot clashes, both hands clash with either single hand, and a single hand clashes
        /// with both hands. Example: an object offering inRightHand and inBothHands while
        /// inLeftHand is taken yields only inRightHand. With nothing carried, every offered type is
        /// returned.
        /// </summary>
        public CarringType[] GetPosibleCarrings(RPGGameObject rpgGameObject)
        {
            List<CarringType> carringTypes = new List<CarringType>();

            foreach (CarringType carringType in rpgGameObject.AvalibleCarringTypes)
            {
                bool sucsess = true;

                foreach (CarredObject carredObject in _allCarringObjects)
                {
                    if (carringType == carredObject.UsedClosingType)
                    {
                        sucsess = false;
                        break;
                    }

                    // Slot types not named in these cases, such as onBody, clash only with the
                    // same type.
                    switch (carringType)
                    {
                        case CarringType.inBothHands:
                            if (carredObject.UsedClosingType == CarringType.inRightHand || carredObject.UsedClosingType == CarringType.inLeftHand)
                            {
                                sucsess = false;
                            }
                            break;

                        case CarringType.inRightHand:
                            if (carredObject.UsedClosingType == CarringType.inBothHands)
                            {
                                sucsess = false;
                            }
                            break;

                        case CarringType.inLeftHand:
                            if (carredObject.UsedClosingType == CarringType.inBothHands)
                            {
                                sucsess = false;
                            }
                            break;
                    }
                }

                if (sucsess)
                {
                    carringTypes.Add(carringType);
                }
            }

            return carringTypes.ToArray();
        }
    }
    /// <summary>
    /// One carried object paired with the slot type it occupies.
    /// </summary>
    [Serializable]
    public class CarredObject
    {
        private RPGGameObject _closedObject;
        private CarringType _closingType = CarringType.inRightHand;

        public CarredObject(CarringType carringType, RPGGameObject rpgGameObject)
        {
            _closingType = carringType;
            _closedObject = rpgGameObject;
        }

        /// <summary>
        /// This is settable, so an entry's slot can change while the entry stays in the list;
        /// GetPosibleCarrings reads the current value.
        /// </summary>
        public CarringType UsedClosingType { get => _closingType; set => _closingType = value; }
        public RPGGameObject CarredRPGGameObject => _closedObject;
    }

    [Serializable]
    public class Memory
    {
        private Dictionary<int, Attitude> _attitudesToCharacters = new Dictionary<int, Attitude>();
        private Dictionary<int, Attitude> _attitudesToFractions = new Dictionary<int, Attitude>();
        private List<InfoAboutObject> _myKnowelegeBase = new List<InfoAboutObject>();
        private List<InfoAboutObjectInfo> _otherKnowelegeBase = new List<InfoAboutObjectInfo>();
    }

    [Serializable]
    public class InfoAboutObject
    {
        private int _appearance;
        private DateTime _data = DateTime.Now;
        private float _savingTime = 86400;
        private float _confidenseLevel = 1f;
    }

    [Serializable]
    public class InfoAboutObjectInfo : InfoAboutObject
    {
        private InfoAboutObject _info;
    }

    [Serializable]
    public class InfoAboutObjectName : InfoAboutObject
    {
        private string _name = "unnamed";
    }
}
