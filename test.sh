#!/bin/bash
# Starts the site on a fresh src/App_Data/wa.db and drives it over HTTP as a browser would.
cd "$(dirname "$0")"
export PORT=8081
site=http://127.0.0.1:$PORT db=src/App_Data/wa.db jar=/tmp/site-test.jar
rm -rf $db src/App_Data/mail
setsid ./run.sh > /tmp/site-test.log 2>&1 &
trap "kill -- -$!" EXIT
for i in $(seq 60); do curl -sfo /dev/null $site/Account/Login.aspx && break; sleep 1; done
pass=0 fail=0
check() { if eval "$2"; then ((pass++)); else ((fail++)); echo "FAIL: $1"; fi; }
sql() { sqlite3 $db "$1"; }
open_form() { page=$(curl -s -b $jar $site/CreateProposal.aspx); }
field() { sed -n "s/.*id=\"$1\" value=\"\([^\"]*\)\".*/\1/p" <<< "$page"; }
submit() {
  reply=$(curl -si -b $jar $site/CreateProposal.aspx -d ddlCategory=2 -d ddlGoal=5000 -d btnSubmit=1 --data-urlencode "txtDescription=$1" \
    --data-urlencode __VIEWSTATE=$(field __VIEWSTATE) --data-urlencode __EVENTVALIDATION=$(field __EVENTVALIDATION))
}
to_login='grep -q "^Location: /Account/Login.aspx?MainTab=UserLogin" <<< "$reply"'
stored() { [ $(sql "SELECT count(*) FROM ProjectProposal") = $1 ]; }

reply=$(curl -si $site/CreateProposal.aspx)
check "signed out, to the login page" "$to_login"
curl -s -c $jar "$site/Account/Login.aspx?UserId=1" > /dev/null
open_form
check "signed in, the titled form, every category decoded" 'grep -q 创新偶然之戒 <<< "$page" && [ $(sql "SELECT CategoryID, CategoryName FROM Category" |
  while IFS="|" read id name; do grep -F "<option value=\"$id\">$name</option>" <<< "$page"; done | wc -l) = 3 ]'

submit $'a  b\r\nc'
check "a submit stores the proposal and the editor's message, encoded" \
  'stored 1 && [ "$(sql "SELECT ToUserID, FromUserID FROM Message WHERE ProposalID = 1 AND Content LIKE '"'%<p>a&nbsp;&nbsp;b<br/>c</p>%'"'")" = "3|1" ]'
mail=$(ls src/App_Data/mail/*)
check "mails the member" '[ $(wc -l <<< "$mail") = 1 ] && grep -q "<xiaoyun@" $mail && sed "1,/^\r$/d" $mail | base64 -di | grep -q "编号 1）"'
check "and redirects" 'grep -q "^Location: /Discover/FCategory.aspx?MainTab=Share&CategoryID=2" <<< "$reply"'

sql "ALTER TABLE Message RENAME TO Off"
open_form
submit b
sql "ALTER TABLE Off RENAME TO Message"
check "a failed message insert keeps no proposal" 'stored 1 && grep -q 创建建议出错 <<< "$reply"'

open_form
rm $jar
submit c
check "a signed-out postback stores nothing" "stored 1 && $to_login"

echo "$pass passed, $fail failed"
[ $fail = 0 ]
