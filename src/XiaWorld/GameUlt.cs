/*
 * Gathers static helpers used across the game: text filtering against a censor list (asking the
 * rail platform's dirty-word filter first when the game mode is WG), reading and decrypting a save
 * file's head, per-character text conversion between two parallel tables, reflection tools that
 * merge, copy or set fields on definition objects, picking the preferred Npc under a point, and
 * formatting of times, rates, plus/minus bars and Chinese numerals. The only shared state is
 * CensorWords, which whichever of WordCheck or GetNewWord runs first loads and then keeps for the
 * process. InheritClass relies on IsNullValue, FillText on SetTypeValue, GetRateString on
 * Num2Chinese, and GetPlusFlagString on GetPlusFlag.
 */
using Assets.USecurity;
using Newtonsoft.Json;
using rail;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

namespace XiaWorld
{
    public static class GameUlt
    {
        /// <summary>
        /// Censor list, null until first needed. Once loaded it is sorted longest first so that
        /// GetNewWord masks a long entry before any shorter entry contained in it. WordCheck and
        /// GetNewWord both use it.
        /// </summary>
        private static List<string> CensorWords = null;
        /// <summary>
        /// Returns true if s contains any flagged word, and false for null or empty input. In WG
        /// mode the rail filter is asked first and a dirty result returns at once. A clean rail
        /// result, or any exception from the rail call, which is swallowed, falls through to the
        /// local list.
        /// </summary>
        public static bool WordCheck(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
            {
                try
                {
                    var res = new RailDirtyWordsCheckResult();
                    // The result object is filled in by the call, and only its dirty_type is read
                    // afterwards.
                    var rr = rail_api.RailFactory().RailUtils().DirtyWordsFilter((string)s, true, (RailDirtyWordsCheckResult)res);
                    if (res.dirty_type!=EnumRailDirtyWordsType.kRailDirtyWordsNone)
                        return true;
                }
                catch (Exception ){
                }
            }

            // Lazy load from the CensorWords text asset in Resources. Carriage returns are
            // stripped so a CRLF file splits cleanly on newline, giving one entry per line.
            if (CensorWords == null)
            {
                CensorWords = new List<string>();
                var sl = Resources.Load<TextAsset>("CensorWords").text;
                sl = sl.Replace("\r", string.Empty);
                CensorWords.AddRange(sl.Split('\n'));
                CensorWords.Sort((s1, s2) => -s1.Length.CompareTo(s2.Length));
            }
            // Plain substring containment, so an entry 'ab' flags 'cabd'. The first entry found
            // ends the search.
            foreach (var w in CensorWords)
            {
                if (s.IndexOf(w)>=0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns s with flagged words masked. Null or empty input comes back unchanged. In WG
        /// mode a dirty rail result returns the filter's replace_string. Otherwise each censor
        /// entry found is replaced by as many asterisks as it has characters.
        /// </summary>
        public static string GetNewWord(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            if (GameWatch.Instance.gmod == GameWatch.GMode.WG)
            {
                try
                {
                    var res = new RailDirtyWordsCheckResult();
                    var rr = rail_api.RailFactory().RailUtils().DirtyWordsFilter((string)s, true, (RailDirtyWordsCheckResult)res);
                    if (res.dirty_type != EnumRailDirtyWordsType.kRailDirtyWordsNone)
                        return res.replace_string;
                }
                catch (System.Exception )
                {
                }
            }
            if (CensorWords == null)
            {
                CensorWords = new List<string>();
                var sl = Resources.Load<TextAsset>("CensorWords").text;
                sl = sl.Replace("\r", string.Empty);
                CensorWords.AddRange(sl.Split('\n'));
                CensorWords.Sort((s1, s2) => -s1.Length.CompareTo(s2.Length));
            }
            string outstr = s;
            // Longest entries come first, so with 'abc' and 'ab' in the list, 'xabcx' becomes
            // 'x***x' before 'ab' is tried, and the shorter word never splits the longer one's
            // mask.
            foreach (var w in CensorWords)
            {
                if (outstr.IndexOf(w) >= 0)
                {
                    string bstr = string.Empty;
                    // One star per character, so a 3-character word gives '***' and the text keeps
                    // its length.
                    foreach (var ww in w)
                        bstr += "*";
                    outstr = outstr.Replace(w, bstr);
                }
            }
            return outstr;
        }
        /// <summary>
        /// Reads the head of a save file. It takes the bytes before the first stop byte, decodes
        /// them, decrypts them with AES.Decrypt2Str under a fixed key and parses the JSON result
        /// into a SaveHead. len receives the count of head bytes kept, which excludes the stop
        /// byte. The file must exist, because FileMode.Open throws otherwise.
        /// </summary>
        public static SaveMgr.SaveHead GetFileHead(string fileName, out int len)
        {
            len = 0;
            var fs = new FileStream(fileName, FileMode.Open);
            List<byte> bs = new List<byte>();
            int tb = fs.ReadByte();
            // Stops at a zero byte, at end of stream (-1), or at byte value 32 or 93. The stop
            // byte is read from the stream but not kept.
            while(tb!=0&&tb!=-1&&tb!=32&&tb!=93)
            {
                bs.Add((byte)tb);
                tb = fs.ReadByte();
            }
            len = bs.Count;
            // The head bytes are turned into text with Encoding.Default, and trailing NUL
            // characters are trimmed before decryption.
            var txt = Encoding.Default.GetString(bs.ToArray());
            var d = AES.Decrypt2Str(txt.TrimEnd((char)0), "<SAVE_HEAD_KEY>");
            var head = JsonConvert.DeserializeObject<SaveMgr.SaveHead>(d);
            fs.Close();
            fs.Dispose();
            return head;
        }
        #region Tw

        /// <summary>
        /// Paired by index with TxtTW: the character at position i here maps to the character at
        /// position i there. Both tables must keep the same length and order.
        /// </summary>
        private static string TxtCN = "皑蔼碍爱肮翱袄奥坝罢摆败颁办绊帮绑镑谤剥饱宝报鲍辈贝钡狈备惫绷笔毕毙币闭边编贬变辩辫标鳖别瘪濒滨宾摈饼并拨钵铂驳卜补财参蚕残惭惨灿苍舱仓沧厕侧册测层诧搀掺蝉馋谗缠铲产阐颤场尝长偿肠厂畅钞车彻尘沉陈衬撑称惩诚骋痴迟驰耻齿炽冲虫宠畴踌筹绸丑橱厨锄雏础储触处传疮闯创锤纯绰辞词赐聪葱囱从丛凑蹿窜错达带贷担单郸掸胆惮诞弹当挡党荡档捣岛祷导盗灯邓敌涤递缔颠点垫电淀凋钓调迭谍叠钉顶锭订丢东动栋冻斗犊独读赌镀锻断缎兑队对吨顿钝夺堕鹅额讹恶饿儿尔饵贰发罚阀珐矾钒烦范贩饭访纺飞诽废费纷坟奋愤粪丰枫锋风疯冯缝讽凤肤辐抚辅赋复负讣妇缚该钙盖干杆赶秆赣冈刚钢纲岗皋镐搁鸽阁铬个给龚宫巩贡钩沟苟构购够蛊顾剐挂关观馆惯贯广规硅归龟闺轨诡柜贵刽辊滚锅国过骇韩汉号阂鹤贺横轰鸿红后壶护沪户哗华画划话怀坏欢环还缓换唤痪焕涣黄谎挥辉毁贿秽会烩汇讳诲绘荤浑伙获货祸击机积饥迹讥鸡绩缉极辑级挤几蓟剂济计记际继纪夹荚颊贾钾价驾歼监坚笺间艰缄茧检碱硷拣捡简俭减荐槛鉴践贱见键舰剑饯渐溅涧将浆蒋桨奖讲酱胶浇骄娇搅铰矫侥脚饺缴绞轿较秸阶节茎鲸惊经颈静镜径痉竞净纠厩旧驹举据锯惧剧鹃绢杰洁结诫届紧锦仅谨进晋烬尽劲荆觉决诀绝钧军骏开凯颗壳课垦恳抠库裤夸块侩宽矿旷况亏岿窥馈溃扩阔蜡腊莱来赖蓝栏拦篮阑兰澜谰揽览懒缆烂滥琅捞劳涝乐镭垒类泪篱狸离里鲤礼丽厉励砾历沥隶俩联莲连镰怜涟帘敛脸链恋炼练粮凉两辆谅疗辽镣猎临邻鳞凛赁龄铃凌灵岭领馏刘龙聋咙笼垄拢陇楼娄搂篓芦卢颅庐炉掳卤虏鲁赂禄录陆驴吕铝侣屡缕虑滤绿峦挛孪滦乱抡轮伦仑沦纶论萝罗逻锣箩骡骆络妈玛码蚂马骂吗买麦卖迈脉瞒馒蛮满谩猫锚铆贸么霉没镁门闷们锰梦眯谜弥觅幂绵缅庙灭悯闽鸣铭谬谋亩呐钠纳难挠脑恼闹馁内拟你腻撵捻酿鸟聂啮镊镍柠狞宁拧泞钮纽脓浓农疟诺欧鸥殴呕沤盘庞抛赔喷鹏骗飘频贫苹凭评泼颇扑铺朴谱栖凄脐齐骑岂启气弃讫牵扦钎铅迁签谦钱钳潜浅谴堑枪呛墙蔷强抢锹桥乔侨翘窍窃钦亲寝轻氢倾顷请庆琼穷趋区躯驱龋颧权劝却鹊确让饶扰绕热韧认纫荣绒软锐闰润洒萨鳃赛叁伞丧骚扫涩杀刹纱筛晒删闪陕赡缮墒伤赏烧绍赊摄慑设绅审婶肾渗声绳胜圣师狮湿诗尸时蚀实识驶势适释饰视试寿兽枢输书赎属术树竖数帅双谁税顺说硕烁丝饲耸怂颂讼诵擞苏诉肃虽随绥岁孙损笋缩琐锁獭挞抬台态摊贪瘫滩坛谭谈叹汤烫涛绦讨腾誊锑题体屉条贴铁厅听烃铜统头秃图涂团颓蜕脱鸵驮驼椭洼袜弯湾顽万网韦违围为潍维苇伟伪纬喂谓卫温闻纹稳问瓮挝蜗涡窝卧呜钨乌污诬无芜吴坞雾务误锡牺袭习铣戏细虾辖峡侠狭厦吓锨鲜纤咸贤衔闲显险现献县馅羡宪线厢镶乡详响项萧嚣销晓啸蝎协挟携胁谐写泻谢锌衅兴凶汹锈绣虚嘘须许叙绪续轩悬选癣绚学勋询寻驯训讯逊压鸦鸭哑亚讶阉烟盐严岩颜阎艳厌砚彦谚验鸯杨扬疡阳痒养样瑶摇尧遥窑谣药爷页业叶一医铱颐遗仪彝蚁艺亿忆义诣议谊译异绎荫阴银饮隐樱婴鹰应缨莹萤营荧蝇赢颖哟拥佣痈踊咏涌优忧邮铀犹游诱于舆鱼渔娱与屿语吁御狱誉预驭鸳渊辕园员圆缘远愿约跃钥岳粤悦阅云郧匀陨运蕴酝晕韵杂灾载攒暂赞赃脏凿枣灶责择则泽贼赠扎札轧铡闸栅诈斋债毡盏斩辗崭栈战绽张涨帐账胀赵蛰辙锗这贞针侦诊镇阵挣睁狰争帧症郑证织职执纸志挚掷帜质滞钟终种肿众诌轴皱昼骤猪诸诛烛瞩嘱贮铸筑注驻专砖转赚桩庄装妆壮状锥赘坠缀谆准着浊兹资渍踪综总纵邹诅组钻锕嗳嫒瑷暧霭谙铵鹌媪骜鳌钯呗钣鸨龅鹎贲锛荜哔滗铋筚跸苄缏笾骠飑飙镖镳鳔傧缤槟殡膑镔髌鬓禀饽钹鹁钸骖黪恻锸侪钗冁谄谶蒇忏婵骣觇禅镡伥苌怅阊鲳砗伧谌榇碜龀枨柽铖铛饬鸱铳俦帱雠刍绌蹰钏怆缍鹑辍龊鹚苁骢枞辏撺锉鹾哒鞑骀绐殚赕瘅箪谠砀裆焘镫籴诋谛绨觌镝巅钿癫铫鲷鲽铤铥岽鸫窦渎椟牍笃黩簖怼镦炖趸铎谔垩阏轭锇锷鹗颚颛鳄诶迩铒鸸鲕钫鲂绯镄鲱偾沣凫驸绂绋赙麸鲋鳆钆赅尴擀绀戆睾诰缟锆纥镉颍亘赓绠鲠诟缑觏诂毂钴锢鸪鹄鹘鸹掴诖掼鹳鳏犷匦刿妫桧鲑鳜衮绲鲧埚呙帼椁蝈铪阚绗颉灏颢诃阖蛎黉讧荭闳鲎浒鹕骅桦铧奂缳锾鲩鳇诙荟哕浍缋珲晖诨馄阍钬镬讦诘荠叽哜骥玑觊齑矶羁虿跻霁鲚鲫郏浃铗镓蛲谏缣戋戬睑鹣笕鲣鞯绛缰挢峤鹪鲛疖颌鲒卺荩馑缙赆觐刭泾迳弪胫靓阄鸠鹫讵屦榉飓钜锔窭龃锩镌隽谲珏皲剀垲忾恺铠锴龛闶钪铐骒缂轲钶锞颔龈铿喾郐哙脍狯髋诓诳邝圹纩贶匮蒉愦聩篑阃锟鲲蛴崃徕涞濑赉睐铼癞籁岚榄斓镧褴阆锒唠崂铑铹痨鳓诔缧俪郦坜苈莅蓠呖逦骊缡枥栎轹砺锂鹂疠粝跞雳鲡鳢蔹奁潋琏殓裢裣鲢魉缭钌鹩蔺廪檩辚躏绫棂蛏鲮浏骝绺镏鹨茏泷珑栊胧砻偻蒌喽嵝镂瘘耧蝼髅垆撸噜闾泸渌栌橹轳辂辘氇胪鸬鹭舻鲈脔娈栾鸾銮囵荦猡泺椤脶镙榈褛锊呒唛嬷杩劢缦镘颡鳗麽扪焖懑钔芈谧猕祢渑腼黾缈缪闵缗谟蓦馍殁镆钼铙讷铌鲵辇鲶茑袅陧蘖嗫颟蹑苎咛聍侬哝驽钕傩讴怄瓯蹒疱辔纰罴铍谝骈缥嫔钋镤镨蕲骐绮桤碛颀颃鳍佥荨悭骞缱椠钤嫱樯戗炝锖锵镪羟跄诮谯荞缲硗跷惬锲箧锓揿鲭茕蛱巯赇虮鳅诎岖阒觑鸲诠绻辁铨阕阙悫荛娆桡饪轫嵘蝾缛铷颦蚬飒毵糁缫啬铯穑铩鲨酾讪姗骟钐鳝垧殇觞厍滠畲诜谂渖谥埘莳弑轼贳铈鲥绶摅纾闩铄厮驷缌锶鸶薮馊飕锼谡稣谇荪狲唢睃闼铊鳎钛鲐昙钽锬顸傥饧铴镗韬铽缇鹈阗粜龆鲦恸钭钍抟饨箨鼍娲腽纨绾辋诿帏闱沩涠玮韪炜鲔阌莴龌邬庑怃妩骛鹉鹜饩阋玺觋硖苋莶藓岘猃娴鹇痫蚝籼跹芗饷骧缃飨哓潇骁绡枭箫亵撷绁缬陉荥馐鸺诩顼谖铉镟谑泶鳕埙浔鲟垭娅桠氩厣赝俨兖谳恹闫酽魇餍鼹炀轺鹞鳐靥谒邺晔烨诒呓峄饴怿驿缢轶贻钇镒镱瘗舣铟瘾茔莺萦蓥撄嘤滢潆璎鹦瘿颏罂镛莸铕鱿伛俣谀谕蓣嵛饫阈妪纡觎欤钰鹆鹬龉橼鸢鼋钺郓芸恽愠纭韫殒氲瓒趱錾驵赜啧帻箦谮缯谵诏钊谪辄鹧浈缜桢轸赈祯鸩诤峥钲铮筝骘栉栀轵轾贽鸷蛳絷踬踯觯锺纣绉伫槠铢啭馔颞骓缒诼镯谘缁辎赀眦锱龇鲻偬诹驺鲰镞缵躜鳟讠谫郄勐凼坂垅垴埯埝苘荬荮莜莼菰藁揸吒吣咔咝咴噘噼嚯幞岙嵴彷徼犸狍馀馇馓馕愣憷懔丬溆滟溷漤潴澹甯纟绔绱珉枧桊桉槔橥轱轷赍肷胨飚煳煅熘愍淼砜磙眍钚钷铘铞锃锍锎锏锘锝锪锫锿镅镎镢镥镩镲稆鹋鹛鹱疬疴痖癯裥襁耢颥螨麴鲅鲆鲇鲞鲴鲺鲼鳊鳋鳘鳙鞒鞴齄";
        private static string TxtTW = "皚藹礙愛骯翺襖奧壩罷擺敗頒辦絆幫綁鎊謗剝飽寶報鮑輩貝鋇狽備憊繃筆畢斃幣閉邊編貶變辯辮標鱉別癟瀕濱賓擯餅並撥缽鉑駁蔔補財參蠶殘慚慘燦蒼艙倉滄廁側冊測層詫攙摻蟬饞讒纏鏟產闡顫場嘗長償腸廠暢鈔車徹塵沈陳襯撐稱懲誠騁癡遲馳恥齒熾沖蟲寵疇躊籌綢醜櫥廚鋤雛礎儲觸處傳瘡闖創錘純綽辭詞賜聰蔥囪從叢湊躥竄錯達帶貸擔單鄲撣膽憚誕彈當擋黨蕩檔搗島禱導盜燈鄧敵滌遞締顛點墊電澱雕釣調叠諜疊釘頂錠訂丟東動棟凍鬥犢獨讀賭鍍鍛斷緞兌隊對噸頓鈍奪墮鵝額訛惡餓兒爾餌貳發罰閥琺礬釩煩範販飯訪紡飛誹廢費紛墳奮憤糞豐楓鋒風瘋馮縫諷鳳膚輻撫輔賦復負訃婦縛該鈣蓋幹桿趕稈贛岡剛鋼綱崗臯鎬擱鴿閣鉻個給龔宮鞏貢鉤溝茍構購夠蠱顧剮掛關觀館慣貫廣規矽歸龜閨軌詭櫃貴劊輥滾鍋國過駭韓漢號閡鶴賀橫轟鴻紅後壺護滬戶嘩華畫劃話懷壞歡環還緩換喚瘓煥渙黃謊揮輝毀賄穢會燴匯諱誨繪葷渾夥獲貨禍擊機積饑跡譏雞績緝極輯級擠幾薊劑濟計記際繼紀夾莢頰賈鉀價駕殲監堅箋間艱緘繭檢堿鹼揀撿簡儉減薦檻鑒踐賤見鍵艦劍餞漸濺澗將漿蔣槳獎講醬膠澆驕嬌攪鉸矯僥腳餃繳絞轎較稭階節莖鯨驚經頸靜鏡徑痙競凈糾廄舊駒舉據鋸懼劇鵑絹傑潔結誡屆緊錦僅謹進晉燼盡勁荊覺決訣絕鈞軍駿開凱顆殼課墾懇摳庫褲誇塊儈寬礦曠況虧巋窺饋潰擴闊蠟臘萊來賴藍欄攔籃闌蘭瀾讕攬覽懶纜爛濫瑯撈勞澇樂鐳壘類淚籬貍離裏鯉禮麗厲勵礫歷瀝隸倆聯蓮連鐮憐漣簾斂臉鏈戀煉練糧涼兩輛諒療遼鐐獵臨鄰鱗凜賃齡鈴淩靈嶺領餾劉龍聾嚨籠壟攏隴樓婁摟簍蘆盧顱廬爐擄鹵虜魯賂祿錄陸驢呂鋁侶屢縷慮濾綠巒攣孿灤亂掄輪倫侖淪綸論蘿羅邏鑼籮騾駱絡媽瑪碼螞馬罵嗎買麥賣邁脈瞞饅蠻滿謾貓錨鉚貿麽黴沒鎂門悶們錳夢瞇謎彌覓冪綿緬廟滅憫閩鳴銘謬謀畝吶鈉納難撓腦惱鬧餒內擬妳膩攆撚釀鳥聶嚙鑷鎳檸獰寧擰濘鈕紐膿濃農瘧諾歐鷗毆嘔漚盤龐拋賠噴鵬騙飄頻貧蘋憑評潑頗撲鋪樸譜棲淒臍齊騎豈啟氣棄訖牽扡釬鉛遷簽謙錢鉗潛淺譴塹槍嗆墻薔強搶鍬橋喬僑翹竅竊欽親寢輕氫傾頃請慶瓊窮趨區軀驅齲顴權勸卻鵲確讓饒擾繞熱韌認紉榮絨軟銳閏潤灑薩鰓賽三傘喪騷掃澀殺剎紗篩曬刪閃陜贍繕墑傷賞燒紹賒攝懾設紳審嬸腎滲聲繩勝聖師獅濕詩屍時蝕實識駛勢適釋飾視試壽獸樞輸書贖屬術樹豎數帥雙誰稅順說碩爍絲飼聳慫頌訟誦擻蘇訴肅雖隨綏歲孫損筍縮瑣鎖獺撻擡臺態攤貪癱灘壇譚談嘆湯燙濤絳討騰謄銻題體屜條貼鐵廳聽烴銅統頭禿圖塗團頹蛻脫鴕馱駝橢窪襪彎灣頑萬網韋違圍為濰維葦偉偽緯餵謂衛溫聞紋穩問甕撾蝸渦窩臥嗚鎢烏汙誣無蕪吳塢霧務誤錫犧襲習銑戲細蝦轄峽俠狹廈嚇鍁鮮纖鹹賢銜閑顯險現獻縣餡羨憲線廂鑲鄉詳響項蕭囂銷曉嘯蠍協挾攜脅諧寫瀉謝鋅釁興兇洶銹繡虛噓須許敘緒續軒懸選癬絢學勛詢尋馴訓訊遜壓鴉鴨啞亞訝閹煙鹽嚴巖顏閻艷厭硯彥諺驗鴦楊揚瘍陽癢養樣瑤搖堯遙窯謠藥爺頁業葉壹醫銥頤遺儀彜蟻藝億憶義詣議誼譯異繹蔭陰銀飲隱櫻嬰鷹應纓瑩螢營熒蠅贏穎喲擁傭癰踴詠湧優憂郵鈾猶遊誘於輿魚漁娛與嶼語籲禦獄譽預馭鴛淵轅園員圓緣遠願約躍鑰嶽粵悅閱雲鄖勻隕運蘊醞暈韻雜災載攢暫贊贓臟鑿棗竈責擇則澤賊贈紮劄軋鍘閘柵詐齋債氈盞斬輾嶄棧戰綻張漲帳賬脹趙蟄轍鍺這貞針偵診鎮陣掙睜猙爭幀癥鄭證織職執紙誌摯擲幟質滯鐘終種腫眾謅軸皺晝驟豬諸誅燭矚囑貯鑄築註駐專磚轉賺樁莊裝妝壯狀錐贅墜綴諄準著濁茲資漬蹤綜總縱鄒詛組鉆錒噯嬡璦曖靄諳銨鵪媼驁鰲鈀唄鈑鴇齙鵯賁錛蓽嗶潷鉍篳蹕芐緶籩驃颮飆鏢鑣鰾儐繽檳殯臏鑌髕鬢稟餑鈸鵓鈽驂黲惻鍤儕釵囅諂讖蕆懺嬋驏覘禪鐔倀萇悵閶鯧硨傖諶櫬磣齔棖檉鋮鐺飭鴟銃儔幬讎芻絀躕釧愴綞鶉輟齪鶿蓯驄樅輳攛銼鹺噠韃駘紿殫賧癉簞讜碭襠燾鐙糴詆諦綈覿鏑巔鈿癲銚鯛鰈鋌銩崠鶇竇瀆櫝牘篤黷籪懟鐓燉躉鐸諤堊閼軛鋨鍔鶚顎顓鱷誒邇鉺鴯鮞鈁魴緋鐨鯡僨灃鳧駙紱紼賻麩鮒鰒釓賅尷搟紺戇睪誥縞鋯紇鎘潁亙賡綆鯁詬緱覯詁轂鈷錮鴣鵠鶻鴰摑詿摜鸛鰥獷匭劌媯檜鮭鱖袞緄鯀堝咼幗槨蟈鉿闞絎頡灝顥訶闔蠣黌訌葒閎鱟滸鶘驊樺鏵奐繯鍰鯇鰉詼薈噦澮繢琿暉諢餛閽鈥鑊訐詰薺嘰嚌驥璣覬齏磯羈蠆躋霽鱭鯽郟浹鋏鎵蟯諫縑戔戩瞼鶼筧鰹韉絳韁撟嶠鷦鮫癤頜鮚巹藎饉縉贐覲剄涇逕弳脛靚鬮鳩鷲詎屨櫸颶鉅鋦窶齟錈鐫雋譎玨皸剴塏愾愷鎧鍇龕閌鈧銬騍緙軻鈳錁頷齦鏗嚳鄶噲膾獪髖誆誑鄺壙纊貺匱蕢憒聵簣閫錕鯤蠐崍徠淶瀨賚睞錸癩籟嵐欖斕鑭襤閬鋃嘮嶗銠鐒癆鰳誄縲儷酈壢藶蒞蘺嚦邐驪縭櫪櫟轢礪鋰鸝癘糲躒靂鱺鱧蘞奩瀲璉殮褳襝鰱魎繚釕鷯藺廩檁轔躪綾欞蟶鯪瀏騮綹鎦鷚蘢瀧瓏櫳朧礱僂蔞嘍嶁鏤瘺耬螻髏壚擼嚕閭瀘淥櫨櫓轤輅轆氌臚鸕鷺艫鱸臠孌欒鸞鑾圇犖玀濼欏腡鏍櫚褸鋝嘸嘜嬤榪勱縵鏝顙鰻麼捫燜懣鍆羋謐獼禰澠靦黽緲繆閔緡謨驀饃歿鏌鉬鐃訥鈮鯢輦鯰蔦裊隉蘗囁顢躡苧嚀聹儂噥駑釹儺謳慪甌蹣皰轡紕羆鈹諞駢縹嬪釙鏷鐠蘄騏綺榿磧頎頏鰭僉蕁慳騫繾槧鈐嬙檣戧熗錆鏘鏹羥蹌誚譙蕎繰磽蹺愜鍥篋鋟撳鯖煢蛺巰賕蟣鰍詘嶇闃覷鴝詮綣輇銓闋闕愨蕘嬈橈飪軔嶸蠑縟銣顰蜆颯毿糝繅嗇銫穡鎩鯊釃訕姍騸釤鱔坰殤觴厙灄畬詵諗瀋謚塒蒔弒軾貰鈰鰣綬攄紓閂鑠廝駟緦鍶鷥藪餿颼鎪謖穌誶蓀猻嗩脧闥鉈鰨鈦鮐曇鉭錟頇儻餳鐋鏜韜鋱緹鵜闐糶齠鰷慟鈄釷摶飩籜鼉媧膃紈綰輞諉幃闈溈潿瑋韙煒鮪閿萵齷鄔廡憮嫵騖鵡鶩餼鬩璽覡硤莧薟蘚峴獫嫻鷴癇蠔秈躚薌餉驤緗饗嘵瀟驍綃梟簫褻擷紲纈陘滎饈鵂詡頊諼鉉鏇謔澩鱈塤潯鱘埡婭椏氬厴贗儼兗讞懨閆釅魘饜鼴煬軺鷂鰩靨謁鄴曄燁詒囈嶧飴懌驛縊軼貽釔鎰鐿瘞艤銦癮塋鶯縈鎣攖嚶瀅瀠瓔鸚癭頦罌鏞蕕銪魷傴俁諛諭蕷崳飫閾嫗紆覦歟鈺鵒鷸齬櫞鳶黿鉞鄆蕓惲慍紜韞殞氳瓚趲鏨駔賾嘖幘簀譖繒譫詔釗謫輒鷓湞縝楨軫賑禎鴆諍崢鉦錚箏騭櫛梔軹輊贄鷙螄縶躓躑觶鍾紂縐佇櫧銖囀饌顳騅縋諑鐲諮緇輜貲眥錙齜鯔傯諏騶鯫鏃纘躦鱒訁譾郤猛氹阪壟堖垵墊檾蕒葤蓧蒓菇槁摣咤唚哢噝噅撅劈謔襆嶴脊仿僥獁麅餘餷饊饢楞怵懍爿漵灩混濫瀦淡寧糸絝緔瑉梘棬案橰櫫軲軤賫膁腖飈糊煆溜湣渺碸滾瞘鈈鉕鋣銱鋥鋶鐦鐧鍩鍀鍃錇鎄鎇鎿鐝鑥鑹鑔穭鶓鶥鸌癧屙瘂臒襇繈耮顬蟎麯鮁鮃鮎鯗鯝鯴鱝鯿鰠鰵鱅鞽韝齇";
        /// <summary>
        /// Converts text one character at a time. A character found in TxtCN is swapped for TxtTW's
        /// character at the same index, and any other character is kept. IndexOf gives the first
        /// occurrence, so a character listed twice always maps by its first position.
        /// </summary>
        public static string Cn2Tw(string txt)
        {
            string outtxt = string.Empty;
            foreach (var t in txt)
            {
                var i = TxtCN.IndexOf(t);
                if (i >= 0)
                    outtxt += TxtTW[i];
                else
                    outtxt += t;
            }
            return outtxt;
        }
        #endregion
        #region _default
        /// <summary>
        /// Returns one line per frame of the current call stack, each with file name, declaring
        /// type, method name and line number. StackTrace(true) is what asks for file and line data,
        /// which are only filled in when debug symbols are available. The text starts from null,
        /// which C# string concatenation treats as empty, so the result begins with a line break.
        /// </summary>
        public static string GetStackTrace()
        {
            StackTrace st = new StackTrace(true);
            StackFrame[] sf = st.GetFrames();
            string tFileName = null;
            for (var i = 0; i < sf.Length; ++i)
            {
                tFileName += "\r\n FileName=" + sf[i].GetFileName() + " fullname=" + sf[i].GetMethod().DeclaringType.FullName + " function=" + sf[i].GetMethod().Name + " FileLineNumber=" + sf[i].GetFileLineNumber();
            }
            return tFileName;
        }
        /// <summary>
        /// Parses txt for five types only: string, int, float, double and bool. Any other type
        /// yields null. The Parse methods throw on text they can't read, and the numeric ones
        /// follow the current culture.
        /// </summary>
        public static object String2Value(string txt, Type type)
        {
            if (type == typeof(string))
                return txt;
            else if (type == typeof(int))
                return int.Parse(txt);
            else if (type == typeof(float))
                return float.Parse(txt);
            else if (type == typeof(double))
                return double.Parse(txt);
            else if (type == typeof(bool))
                return bool.Parse(txt);
            return null;
        }
        /// <summary>
        /// Converts through the non-generic overload and casts the result to T. def is returned
        /// when that result is null.
        /// </summary>
        public static T String2Value<T>(string txt, T def = default(T))
        {
            T v = (T)String2Value(txt, typeof(T));
            if (v == null)
                return def;
            return v;
        }
        /// <summary>
        /// Fills the unset public fields of child from parent in place, and returns child. A field
        /// counts as unset when it is null or when IsNullValue reports its sentinel value. Static
        /// fields and _Init are skipped. A set Params field is merged as XmlElement arrays. Any
        /// other set class-typed field is merged recursively with the parent's value or, if the
        /// parent has none, with the field type's _Base value. Value fields the child already set
        /// keep the child's value.
        /// </summary>
        public static T InheritClass<T>(this T child, T parent, FieldInfo[] fs = null)
        {
            var type = typeof(T);
            if (fs == null)
                fs = type.GetFields();
            foreach (var f in fs)
            {
                if (f.Name == "_Init") continue;
                if (f.IsStatic) continue;
                object c = f.GetValue(child);
                object p = f.GetValue(parent);
                // Example: a child int field holding int.MinValue with parent value 5 becomes 5,
                // while a child value of 3 stays 3.
                if (c == null || IsNullValue(c))
                    f.SetValue(child, p);
                else if (f.Name == "Params" && p != null)
                {
                    // Merge starts from the parent's elements. For each child element it removes
                    // every listed element of the same name and appends the child's. Parent
                    // [A1,B1] and child [B2,C2] give [A1,B2,C2].
                    var oldps = c as XmlElement[];
                    var newps = p as XmlElement[];
                    List<XmlElement> xmls = new List<XmlElement>();
                    for (int i = 0; i < newps.Length; i++)
                    {
                        xmls.Add(newps[i]);
                    }
                    for (int i = 0; i < oldps.Length; i++)
                    {
                        xmls.RemoveAll(xml => xml.Name == oldps[i].Name);
                        xmls.Add(oldps[i]);
                    }
                    f.SetValue(child, xmls.ToArray());
                }
                else if (f.FieldType.IsClass)
                {
                    if (p == null)
                    {
                        // Used as a static default: for a static field, GetValue ignores the
                        // target argument passed to it.
                        var ff = f.FieldType.GetField("_Base");
                        if (ff != null)
                            p = ff.GetValue(ff);
                    }
                    if (p != null)
                        f.SetValue(child, InheritClass(c, p, f.FieldType.GetFields()));
                }
            }
            return child;
        }
        /// <summary>
        /// Sentinel test for an unset value: int.MinValue, float.MinValue, an enum equal to 0,
        /// Color.clear, a List-named type with Count 0, or a zero Vector2 or Vector3. Any other
        /// value returns the final null test, which callers reach only with non-null values.
        /// </summary>
        private static bool IsNullValue(object value)
        {
            var type = value.GetType();
            if (type == typeof(int))
            {
                return (int)value == int.MinValue;
            }
            else if (type == typeof(float))
            {
                return (float)value == float.MinValue;
            }
            else if (type.IsEnum)
            {
                return (int)value == 0;
            }
            else if (type == typeof(Color))
            {
                return (Color)value == Color.clear;
            }
            else if (type.Name.StartsWith("List"))
            {
                // The match is by type name, so any type whose name starts with 'List' is read
                // through a Count property.
                var PI = type.GetProperty("Count");
                return (int)(PI.GetValue(value, null)) == 0;
            }
            else if (type == typeof(Vector2))
            {
                return (Vector2)value == Vector2.zero;
            }
            else if (type == typeof(Vector3))
            {
                return (Vector3)value == Vector3.zero;
            }

            return value == null;
        }
        /// <summary>
        /// Returns the preferred Npc whose collider on physics layer 10 covers pos, or null if
        /// there is none. Each collider maps to its parent NpcView's npc. An Npc found through
        /// several colliders is added once. With checkselect, only selectable Npcs are kept.
        /// Candidates are then ranked by a score.
        /// </summary>
        public static Npc GetAttackTargetByPos(Vector3 pos, Thing caster = null, bool checkselect = true)
        {
            // 1 << 10 is a mask with only bit 10 set, so only colliders on layer 10 are returned.
            var cs = Physics2D.OverlapPointAll(pos, 1 << 10);
            List<Npc> ns = new List<Npc>();

            foreach (var c in cs)
            {
                if (c != null)
                {
                    var n = c.GetComponentInParent<NpcView>().npc;
                    if (n != null&&!ns.Contains(n))
                    {
                        if (!checkselect||n.IsSelectAble)
                            ns.Add(n);
                    }
                }
            }
            if (ns.Count > 1)
            {
                // Score: alive +1, Disciple +1, enemy camp +10, elite +2, IsPart +1000, and -10000
                // for a corpse, the caster or an unselectable Npc. A living elite enemy scores
                // 1+10+2 = 13 and beats a living disciple at 2. Comparing v2 to v1 sorts highest
                // first, so ns[0] is the best.
                ns.Sort((n1, n2) =>
                {
                    int v1 = n1.IsDeath ? 0 : 1;
                    v1 += n1.Rank == g_emNpcRank.Disciple ? 1 : 0;
                    v1 += n1.Camp == Fight.g_emFightCamp.Enemy ? 10 : 0;
                    v1 += n1.IsEliteEnemy ? 2 : 0;
                    v1 += (n1.IsCorpse || n1 == caster || !n1.IsSelectAble) ? -10000 : 0;
                    v1 += n1.IsPart ? 1000 : 0;
                    int v2 = n2.IsDeath ? 0 : 1;
                    v2 += n2.Rank == g_emNpcRank.Disciple ? 1 : 0;
                    v2 += n2.Camp == Fight.g_emFightCamp.Enemy ? 10 : 0;
                    v2 += n2.IsEliteEnemy ? 2 : 0;
                    v2 += (n2.IsCorpse || n2 == caster || !n2.IsSelectAble) ? -10000 : 0;
                    v2 += n2.IsPart ? 1000 : 0;
                    return v2.CompareTo(v1);
                });
            }
            if (ns.Count == 0) return null;
            return ns[0];
        }
        /// <summary>
        /// Removes every &lt;...&gt; tag, then every [...] tag, and cuts the result to length
        /// characters when length is positive. '&lt;b&gt;[color=red]hi[/color]&lt;/b&gt;' with
        /// length 0 gives 'hi'.
        /// </summary>
        public static string RemoveHtmlAndUBBTag(string html, int length = 0)
        {
            string tstr = Regex.Replace(html, "<[^>]+>", string.Empty);
            tstr = Regex.Replace(tstr, @"\[[^\]]+]", string.Empty);
            if (length > 0 && tstr.Length > length)
                return tstr.Substring(0, length);
            return tstr;
        }
        /// <summary>
        /// Copies public instance fields and properties of type from one object to another,
        /// skipping null source values so they never overwrite the target. When type carries a
        /// JsonObject attribute with OptIn serialization, non-public members are searched too. In
        /// that case only members marked JsonProperty are copied.
        /// </summary>
        public static void CopyJsonProperty(Type type, object from, object to)
        {
            bool isJson = false;
            var attribs = type.GetCustomAttributes(typeof(JsonObjectAttribute), false);
            if (attribs.Length > 0)
            {
                var att = attribs[0] as JsonObjectAttribute;
                isJson = att.MemberSerialization == MemberSerialization.OptIn;
            }
            BindingFlags bf = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            if (isJson)
            {
                bf |= BindingFlags.NonPublic;
            }
            var fs = type.GetFields(bf);
            var ps = type.GetProperties(bf);
            foreach (var f in fs)
            {
                if (isJson)
                {
                    var att2 = f.GetCustomAttributes(typeof(JsonPropertyAttribute), false);
                    if (att2.Length == 0)
                        continue;
                }
                var v = f.GetValue(from);
                if (v != null)
                    f.SetValue(to, v);
            }
            foreach (var p in ps)
            {
                if (isJson)
                {
                    var att2 = p.GetCustomAttributes(typeof(JsonPropertyAttribute), false);
                    if (att2.Length == 0)
                        continue;
                }
                var v = p.GetValue(from, null);
                if (v != null)
                    p.SetValue(to, v, null);
            }
        }
        /// <summary>
        /// True when givenType, one of its interfaces, or any class up its base chain is a
        /// constructed form of the open generic genericType. List&lt;int&gt; matches
        /// IEnumerable&lt;&gt; through an interface. The recursion ends with false at a type with
        /// no base.
        /// </summary>
        public static bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            var interfaceTypes = givenType.GetInterfaces();
            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }
            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;
            Type baseType = givenType.BaseType;
            if (baseType == null) return false;
            return IsAssignableToGenericType(baseType, genericType);
        }
        /// <summary>
        /// Parses a hex color with or without a leading '#', and returns white for null or empty
        /// text.
        /// </summary>
        public static Color HtmlString2Color(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                return Color.white;
            var c = txt;
            if (!txt.StartsWith("#"))
                c = "#" + txt;
            Color color = Color.white;
            ColorUtility.TryParseHtmlString(c, out color);
            return color;
        }
        /// <summary>
        /// Gives RGB only, with no '#' and no alpha, so red gives 'FF0000'. HtmlString2Color reads
        /// that form back by adding the '#'.
        /// </summary>
        public static string Color2HtmlString(Color c)
        {
            return ColorUtility.ToHtmlStringRGB(c);
        }
        /// <summary>
        /// Enum.Parse here is case-sensitive and throws on a name the enum lacks.
        /// </summary>
        public static T String2Enum<T>(string name)
        {
            T et = (T)Enum.Parse(typeof(T), name);
            return et;
        }
        /// <summary>
        /// Describes the game time s seconds from now. If s fits within what is left of today, it
        /// gives today's hour. If s is under a day, it gives the hours from now. Otherwise it gives
        /// whole days plus the hour of day reached. The format strings go through TFMgr.Get.
        /// </summary>
        public static string Second2String(float s)
        {
            string time = string.Empty;
            // DAY_SECOND minus DaySecond is the time left until the day ends, so an s at or below
            // it still lands today.
            if (s <= (GameDefine.DAY_SECOND - World.Instance.DaySecond))
            {
                time = string.Format(TFMgr.Get("今天的{0:N0}点"), (World.Instance.DaySecond + s) / GameDefine.HOUR_SECOND);
            }
            else if (s < GameDefine.DAY_SECOND)
            {
                time = string.Format(TFMgr.Get("{0:N0}个小时后"), s / GameDefine.HOUR_SECOND);
            }
            else
            {
                int d = (int)(s / GameDefine.DAY_SECOND);
                float s2 = s - d * GameDefine.DAY_SECOND;
                float h = (World.Instance.DaySecond + s2) / GameDefine.HOUR_SECOND;
                // Wraps the hour using the fractional part of h/24 times 24. For h = 30 that gives
                // (1.25 - 1) * 24 = 6.
                if (h > 24)
                    h = (h / 24 - (int)(h / 24)) * 24;
                time = string.Format(TFMgr.Get("{0}天后的{1:N0}点"), d, h);
            }
            return time;
        }
        /// <summary>
        /// Maps a rate to tenths spelled by Num2Chinese. Below 0.1 it returns a fixed phrase.
        /// Otherwise it uses floor(rate*10) capped at 10, so 0.37 gives 3 and 1.5 gives 10.
        /// </summary>
        public static string GetRateString(float rate)
        {
            if (rate < 0.1f)
                return TFMgr.Get("微乎其微");
            return string.Format(TFMgr.Get("{0}成"), Num2Chinese(Mathf.Min(10, Mathf.FloorToInt(rate * 10))));
        }
        /// <summary>
        /// Buckets the distance of v from b into steps of offset, rounded up and capped at range.
        /// It then shifts the result so it runs 0..2*range, where range means equal. With b=10,
        /// offset=2 and range=5, v=15 gives ceil(2.5)=3 and so 8, while v=7 gives ceil(1.5)=2 with
        /// sign -1 and so 3.
        /// </summary>
        public static int GetPlusFlag(float v, float b, float offset, int range = 5)
        {
            int n = 0;
            int flag = 1;
            if (v >= b)
            {
                v -= b;
                n = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, range);
            }
            else
            {
                v = b - v;
                n = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, range);
                flag = -1;
            }
            return n * flag + range;
        }
        /// <summary>
        /// Turns the GetPlusFlag bucket into a bar. A bucket equal to range returns a fixed
        /// localized word. Above range it gives that many '+' in green, and below range that many
        /// '-' in red. The bar is wrapped in a [color] tag unless needcolor is false. Bucket 3 with
        /// range 5 gives '--' in red.
        /// </summary>
        public static string GetPlusFlagString(float v, float b, float offset, bool needcolor = true, int range = 5)
        {
            int n = GetPlusFlag(v, b, offset, range);
            if (n == range)
                return TFMgr.Get("无");
            string color = "#00FF00";
            char flag = '+';
            if (n < range)
            {
                color = "#FF0000";
                flag = '-';
                n = range - n;
            }
            else
                n -= range;
            string lstring = string.Empty;
            // PadRight on the empty string yields n copies of flag.
            lstring = lstring.PadRight(n, flag);
            if (needcolor)
                return string.Format("[color={0}]{1}[/color]", color, lstring);
            return lstring;
        }
        /// <summary>
        /// Eleven characters indexed by value, so indexes 0 through 10 are valid.
        /// </summary>
        private static string Num2BigStr = "零壹贰叁肆伍陆柒捌玖拾";
        /// <summary>
        /// A num outside 0..10 throws IndexOutOfRangeException.
        /// </summary>
        public static string Num2BigString(int num)
        {
            return Num2BigStr[num].ToString();
        }
        /// <summary>
        /// Spells each decimal digit separately through Num2BigString, so 205 gives three
        /// characters. The '-' of a negative number fails int.Parse and throws.
        /// </summary>
        public static string Nums2BigString(int number)
        {
            string result = string.Empty;
            var ns = number.ToString();
            foreach (char c in ns)
            {
                int r = int.Parse(c.ToString());
                result += Num2BigString(r);
            }
            return result;
        }
        /// <summary>
        /// A string's hash as Unity's Mono gives it (h * 31 + each char), the same in every run;
        /// .NET's string.GetHashCode differs from process to process, so a seed hashed by it
        /// would not give the same world twice.
        /// </summary>
        public static int StableHash(string s)
        {
            // 'ab' hashes to 97*31 + 98 = 3105. unchecked lets longer strings wrap around instead
            // of throwing on overflow.
            int h = 0;
            foreach (char c in s)
            {
                h = unchecked(h * 31 + c);
            }
            return h;
        }
        /// <summary>
        /// 数字转中文
        /// </summary>
        public static string Num2Chinese(int number)
        {
            // 10 returns the single ten character directly, not the digit-plus-unit form.
            if (number == 10)
                return "十";
            string result = string.Empty;

            string word = number.ToString();

            // Reads the leading digit as a character. Anything that isn't 1-9, including '0' or a
            // '-' sign, falls to the default.
            switch (word.Substring(0, 1))
            {
                case "1":
                    result = "一";
                    break;
                case "2":
                    result = "二";
                    break;
                case "3":
                    result = "三";
                    break;
                case "4":
                    result = "四";
                    break;
                case "5":
                    result = "五";
                    break;
                case "6":
                    result = "六";
                    break;
                case "7":
                    result = "七";
                    break;
                case "8":
                    result = "八";
                    break;
                case "9":
                    result = "九";
                    break;
                default:
                    result = "零";
                    break;
            }

            if (word.Length > 1)
            {

                // The unit comes from the digit count: 2 gives tens, 3 hundreds, 4 thousands and 5
                // ten-thousands, while 6 and 7 reuse tens and hundreds. The rest is then spelled
                // recursively, so 23 gives the character for 2, the ten character, then
                // Num2Chinese(3).
                switch (word.Length)
                {

                    case 2:
                    case 6:
                        result += "十";
                        break;

                    case 3:
                    case 7:
                        result += "百";
                        break;

                    case 4:
                        result += "千";
                        break;

                    case 5:
                        result += "万";
                        break;

                    default:
                        result += string.Empty;
                        break;

                }
                result += Num2Chinese(int.Parse(word.Substring(1, word.Length - 1)));
            }
            return result;
        }
        /// <summary>
        /// Sets a member along a dotted path such as 'a.2.c'. A middle part that parses as an int
        /// indexes the current object through its get_Item method. Any other middle part steps into
        /// a public field. The last part is set as a field, or else as a property, and a miss is
        /// logged with KLog.Err. A middle part that is neither an index nor a field leaves the
        /// object unchanged, so the next part is looked up on the same object.
        /// </summary>
        private static void SetTypeValue(Type type, object obj, string name, object value)
        {
            var names = name.Split('.');
            var tp = type;
            var o = obj;
            for (int i = 0; i < names.Length; i++)
            {
                var n = names[i];
                if (i == names.Length - 1)
                {
                    var f = tp.GetField(n);
                    if (f != null)
                        f.SetValue(o, value);
                    else
                    {
                        var p = tp.GetProperty(n);
                        if (p != null)
                            p.SetValue(o, value, null);
                        else
                        {
                            KLog.Err("cant find {0} in {1}", n, tp.Name);
                        }
                    }
                }
                else
                {
                    int r = -1;
                    if (int.TryParse(n, out r))
                    {
                        var m = tp.GetMethod("get_Item");
                        o = m.Invoke(o, new object[] { r });
                        tp = o.GetType();
                    }
                    else
                    {
                        var f = tp.GetField(n);
                        if (f != null)
                        {
                            tp = f.FieldType;
                            o = f.GetValue(o);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks def with GetStrings to collect the dotted paths of its fields that hold Chinese
        /// text.
        /// </summary>
        public static void XmlTest<T>(T def) where T : class
        {
            var type = typeof(T);
            var strs = GetStrings(type, def);
        }
        /// <summary>
        /// True if any character falls in U+4E00..U+9FBB, which lies inside the CJK Unified
        /// Ideographs block.
        /// </summary>
        public static bool IsChinese(string input)
        {
            if (string.IsNullOrEmpty(input))
                return false;
            string pattern = "[\u4e00-\u9fbb]";
            return Regex.IsMatch(input, pattern);
        }
        /// <summary>
        /// Lists the dotted paths of public string fields whose text passes IsChinese, descending
        /// into class-typed fields that are non-null. A field Info whose Name holds such text
        /// yields 'Info.Name'. Strings are also classes, but the first branch catches them.
        /// </summary>
        private static List<string> GetStrings(Type type, object obj)
        {
            List<string> names = new List<string>();
            FieldInfo[] fs = type.GetFields();
            foreach (FieldInfo f in fs)
            {
                if (f.FieldType == typeof(string))
                {
                    string txt = (string)f.GetValue(obj);
                    if (IsChinese(txt))
                        names.Add(f.Name);
                }
                else if (f.FieldType.IsClass)
                {
                    var fo = f.GetValue(obj);
                    if (fo != null)
                    {
                        var cs = GetStrings(f.FieldType, fo);
                        foreach (var c in cs)
                        {
                            names.Add(f.Name + "." + c);
                        }
                    }
                }
            }
            return names;
        }
        /// <summary>
        /// Applies each Params element of text to def. The element's name is the dotted path given
        /// to SetTypeValue, and its first child's value is the string stored there. A failure on
        /// one element, such as a type mismatch, is logged, and the remaining elements still run.
        /// </summary>
        public static void FillText<T>(T def, XmlText text) where T : class
        {
            var type = typeof(T);
            foreach (var x in text.Params)
            {
                try
                {
                    SetTypeValue(type, def, x.Name, x.FirstChild.Value);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }
            }
        }
        private static void FillValue(FieldInfo P, XmlElement xml, object def)
        {
            foreach (XmlElement x in xml.ChildNodes)
            {
                if (!x.HasChildNodes)
                {
                    var v = P.GetValue(def);
                    var type = v.GetType();
                    if (type != null)
                    {
                    }
                    else
                    {
                        KLog.Err("cant find:" + x.Name);
                    }
                }
            }
        }
        #endregion
    }
}
