/*
 * Reads a binary character table into a list of CHARACTERINFO records and a uid-to-position
 * dictionary, then answers lookups by uid. attach validates the header through the base class,
 * then reads fixed-stride records from the same bytes and fills both collections in file order.
 * Every lookup goes from uid to list index through _uidtable, so attach must run before any of
 * them. The indexer returns a blank record for an unknown uid, while the get_ methods let the
 * dictionary's KeyNotFoundException reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace DBaccessor
{
    [Serializable]
    public class CharacterInfo_accessor : AccessorBase<CHARACTERINFO>
    {
        /// <summary>
        /// Maps each record's uid to its position in _table; it is built only by attach, so it is
        /// null until then and any lookup made earlier throws.
        /// </summary>
        Dictionary<uint, int> _uidtable;

        /// <summary>
        /// Leaves both collections unbuilt; attach must be called before any lookup.
        /// </summary>
        public CharacterInfo_accessor() : base() { }

        /// <summary>
        /// attach's return value is not checked here, so if the header is rejected, _uidtable stays
        /// unset.
        /// </summary>
        public CharacterInfo_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        public bool Exist(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// Returns the negative value from _attach_header unchanged, or 0 on success; on success
        /// both collections are created anew, so a second attach replaces earlier records rather
        /// than adding to them.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = 0;
            ret = _attach_header(tableheader, "CharacterInfo_accessor", 0);
            if (ret < 0)
            {
                return ret;
            }

            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                // Record i starts at the data offset plus i times the table size; with offset 16
                // and size 40, record 2 is read at 16 + 2 × 40 = 96.
                long pos = GetTableDataOffset();
                long size = GetTableSize();
                _table = new System.Collections.Generic.List<CHARACTERINFO>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); i++)
                {
                    CHARACTERINFO record = new CHARACTERINFO();
                    // Seeking to the computed offset before each record keeps the stride fixed,
                    // whatever number of bytes AttachData consumes.
                    stream.Seek(pos, SeekOrigin.Begin);
                    record.AttachData(stream, this);
                    _table.Add(record);

                    // Stores the list position so later lookups reach the record in one step; a
                    // uid that appears twice makes Dictionary.Add throw and ends the parse.
                    _uidtable.Add(record.uid, i);

                    pos += size;
                }
            }

            return 0;
        }


        /// <summary>
        /// Yields uids, not records, in the dictionary's enumeration order; because C# foreach
        /// accepts a public GetEnumerator, foreach over the accessor gives keys for the indexer or
        /// getters.
        /// </summary>
        public IEnumerator<uint> GetEnumerator()
        {
            foreach (var pair in _uidtable)
            {
                yield return pair.Key;
            }
        }



        /// <summary>
        /// An unknown uid, or a lookup before attach, is caught here: the exception is written to
        /// the console and a new default CHARACTERINFO is returned instead.
        /// </summary>
        public CHARACTERINFO this[uint uid]
        {
            get
            {
                try
                {
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return new CHARACTERINFO();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// Indexes by file order, not by uid.
        /// </summary>
        public CHARACTERINFO GetData(int index)
        {
            return _table[index];
        }

        /// <summary>
        /// This and each get_ method below resolve uid to index through _uidtable, then index to
        /// record in _table, and return one field; an unknown uid throws KeyNotFoundException to
        /// the caller.
        /// </summary>
        public uint get_uid(uint uid)
        {
            return _table[_uidtable[uid]].uid;
        }
        public byte get_list_display(uint uid)
        {
            return _table[_uidtable[uid]].list_display;
        }
        public uint get_name(uint uid)
        {
            return _table[_uidtable[uid]].name;
        }
        public ushort get_nickname(uint uid)
        {
            return _table[_uidtable[uid]].nickname;
        }
        public ushort get_cv_name(uint uid)
        {
            return _table[_uidtable[uid]].cv_name;
        }
        public byte get_school(uint uid)
        {
            return _table[_uidtable[uid]].school;
        }
        public byte get_original_team(uint uid)
        {
            return _table[_uidtable[uid]].original_team;
        }
        public ushort get_original_tank(uint uid)
        {
            return _table[_uidtable[uid]].original_tank;
        }
        public byte get_original_position(uint uid)
        {
            return _table[_uidtable[uid]].original_position;
        }
        public uint get_text_height(uint uid)
        {
            return _table[_uidtable[uid]].text_height;
        }
        public uint get_text_bloodType(uint uid)
        {
            return _table[_uidtable[uid]].text_bloodType;
        }
        public uint get_text_birtday(uint uid)
        {
            return _table[_uidtable[uid]].text_birtday;
        }
        public uint get_text_fvorite_tank(uint uid)
        {
            return _table[_uidtable[uid]].text_fvorite_tank;
        }
        public uint get_commentary(uint uid)
        {
            return _table[_uidtable[uid]].commentary;
        }
        public uint get_icon(uint uid)
        {
            return _table[_uidtable[uid]].icon;
        }
        public uint get_gasha_fase(uint uid)
        {
            return _table[_uidtable[uid]].gasha_fase;
        }
        public uint get_full_length_Image(uint uid)
        {
            return _table[_uidtable[uid]].full_length_Image;
        }
        public uint get_sd_image(uint uid)
        {
            return _table[_uidtable[uid]].sd_image;
        }
        public uint get_sd_back_image(uint uid)
        {
            return _table[_uidtable[uid]].sd_back_image;
        }
        public byte get_model_size(uint uid)
        {
            return _table[_uidtable[uid]].model_size;
        }
        public uint get_default_costume_body(uint uid)
        {
            return _table[_uidtable[uid]].default_costume_body;
        }
        public uint get_default_costume_hair(uint uid)
        {
            return _table[_uidtable[uid]].default_costume_hair;
        }
        public uint get_override_body_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].override_body_animator_controller;
        }
        public uint get_override_head_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].override_head_animator_controller;
        }
        public uint get_override_hair_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].override_hair_animator_controller;
        }
        public uint get_talk3D_body_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].talk3D_body_animator_controller;
        }
        public uint get_talk3D_head_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].talk3D_head_animator_controller;
        }
        public uint get_talk3D_hair_animator_controller(uint uid)
        {
            return _table[_uidtable[uid]].talk3D_hair_animator_controller;
        }
        public uint get_default_home_sd_image(uint uid)
        {
            return _table[_uidtable[uid]].default_home_sd_image;
        }
        public uint get_home_sd_laugh_image(uint uid)
        {
            return _table[_uidtable[uid]].home_sd_laugh_image;
        }
        public uint get_home_sd_bitter_smile_image(uint uid)
        {
            return _table[_uidtable[uid]].home_sd_bitter_smile_image;
        }
        public float get_worldMap_offset_x(uint uid)
        {
            return _table[_uidtable[uid]].worldMap_offset_x;
        }
        public float get_worldMap_offset_y(uint uid)
        {
            return _table[_uidtable[uid]].worldMap_offset_y;
        }
        /// <summary>
        /// The uid picks the record and idx then indexes its home_talk member; the other get_
        /// methods that take idx follow the same pattern.
        /// </summary>
        public uint get_home_talk(uint uid, int idx)
        {
            return _table[_uidtable[uid]].home_talk[idx];
        }
        public uint get_home_3d_talk(uint uid, int idx)
        {
            return _table[_uidtable[uid]].home_3d_talk[idx];
        }
        public uint get_home_season_3d_talk(uint uid, int idx)
        {
            return _table[_uidtable[uid]].home_season_3d_talk[idx];
        }
        public uint get_touch_reaction(uint uid, int idx)
        {
            return _table[_uidtable[uid]].touch_reaction[idx];
        }
        public uint get_goout_go(uint uid)
        {
            return _table[_uidtable[uid]].goout_go;
        }
        public uint get_goout_return(uint uid)
        {
            return _table[_uidtable[uid]].goout_return;
        }
        public uint get_result_cameraOC_win(uint uid)
        {
            return _table[_uidtable[uid]].result_cameraOC_win;
        }
        public uint get_result_cameraOC_lose(uint uid)
        {
            return _table[_uidtable[uid]].result_cameraOC_lose;
        }
        public uint get_UnlockReward(uint uid, int idx)
        {
            return _table[_uidtable[uid]].UnlockReward[idx];
        }
        public int get_travelBonus(uint uid)
        {
            return _table[_uidtable[uid]].travelBonus;
        }
        public uint get_travelBonusVal(uint uid)
        {
            return _table[_uidtable[uid]].travelBonusVal;
        }
        public uint get_battleTalkUid(uint uid)
        {
            return _table[_uidtable[uid]].battleTalkUid;
        }
        public uint get_card_uid(uint uid)
        {
            return _table[_uidtable[uid]].card_uid;
        }
        public string get_photography_action(uint uid, int idx)
        {
            return _table[_uidtable[uid]].photography_action[idx];
        }

    }
}
